/*
 * Declares a delegate with the standard sender-and-EventArgs event signature, and the int-backed
 * Scope enum that Updater stores on each Lookup it seeds.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.Reflection;
using System.Reflection.Emit;
using DevExpress.Xpo.Generators;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.Metadata;

namespace CYNOLOR.Module.BusinessObjects {
    public delegate void PromoKPI_ChangedEventHandler(object sender, EventArgs e);

    public enum Scope : int {
        any = 0x0,
        sys = 0x1,
        admin = 0x2,
        pub = 0x3
    }

}
