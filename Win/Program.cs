using System;
using DevExpress.ExpressApp.Win;

namespace TradePromotion.Win
{
    /// <summary>
    /// The application: the Windows modules of both parts, which bring in the business modules.
    /// </summary>
    public class TradePromotionApplication : WinApplication
    {
        public TradePromotionApplication()
        {
            Modules.Add(new CYNOLOR.Module.Win.CYNOLORWinModule());
            Modules.Add(new TPS8.Module.Win.TPS8WinModule());
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            var application = new TradePromotionApplication();
            application.Setup();
            application.Start();
        }
    }
}
