// Stand-in (not the product's code): namespaces that the project's files name in using lines
// without taking a type from them; each holds one empty internal marker so the lines resolve.
namespace DevExpress.Xpo.Metadata { internal class Marker { } }
namespace DevExpress.Xpo.Helpers { internal class Marker { } }
namespace DevExpress.Xpo.Generators { internal class Marker { } }
namespace DevExpress.Xpo.Exceptions { internal class Marker { } }
namespace DevExpress.Xpo.DB.Helpers { internal class Marker { } }
namespace DevExpress.Persistent.AuditTrail { internal class Marker { } }
namespace DevExpress.Persistent.Base.General { internal class Marker { } }
namespace DevExpress.ExpressApp.Utils { internal class Marker { } }
namespace DevExpress.ExpressApp.Layout { internal class Marker { } }
namespace DevExpress.Utils.Localization { internal class Marker { } }
namespace DevExpress.XtraPivotGrid.Localization { internal class Marker { } }
namespace DevExpress.XtraGrid.Views.Base { internal class Marker { } }
