/*
 * Names the volume kinds as string constants and exposes two lists of them: all seven, and the
 * three promotion-related ones, which are Uplift, CANN and PPD.
 */
using System.Collections.Generic;

namespace CYNOLOR.Module.BusinessObjects{
    public class VolumeTypes {
        public const string Base = "Base";
        public const string Uplift = "Uplift";
        public const string CANN = "CANN";
        public const string Proj = "Projection";
        public const string Actual = "Actual";
        public const string PPD="PPD";
        public const string Retail="Retail";
        /// <summary>
        /// Each read builds a new list, so callers may add or remove items without changing what
        /// later callers get.
        /// </summary>
        public static IList<string> All {
            get
            {
                IList<string> l = new List<string>(new string[] {Base, Uplift, CANN, Proj, Actual,PPD,Retail  });
                return l;
            }
        }
        public static IList<string> PromotionTypes
        {
            get
            {
                IList<string> l = new List<string>(new string[] { Uplift, CANN, PPD });
                return l;
            }
        }
    }
}
