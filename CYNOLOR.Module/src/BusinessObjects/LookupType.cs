/*
 * Names the categories that lookup records are sorted into. For each one, it also gives a criteria
 * string that matches records of that category.
 */
using System;

namespace CYNOLOR.Module.BusinessObjects
{
    public class LookupType
    {
        public const string Brand = "Brand";
        public const string CustomerUOM = "Customer UOM";
        public const string RetailUOM = "Retail UOM";
        public const string SkuCategory = "Sku Category";
        public const string CustomerType = "Customer Type";
        public const string Tag = "Tag";



        /// <summary>
        /// Each filter repeats its name constant inside quotes, so renaming a category means
        /// changing both lines. Sku builds equal criteria by joining the name constants instead.
        /// </summary>
        public const string Brand_Filter = "Category = 'Brand'";
        public const string CustomerUOM_Filter = "Category = 'Customer UOM'";
        public const string RetailUOM_Filter = "Category = 'Retail UOM'";
        public const string SkuCategory_Filter = "Category = 'Sku Category'";
        public const string CustomerType_Filter = "Category = 'Customer Type'";
        public const string Tag_Filter = "Category = 'Tag'";

    }
}
