// Stand-in (not the product's code): namespaces that the project's files name in using lines
// without taking a type from them; each holds one empty internal marker so the lines resolve.
namespace DevExpress.Data { internal class Marker { } }
namespace DevExpress.Xpo.Metadata { internal class Marker { } }
namespace DevExpress.Xpo.Helpers { internal class Marker { } }
namespace DevExpress.Xpo.Generators { internal class Marker { } }
namespace DevExpress.Xpo.Exceptions { internal class Marker { } }
namespace DevExpress.Xpo.DB.Helpers { internal class Marker { } }
namespace DevExpress.Persistent.AuditTrail { internal class Marker { } }
namespace DevExpress.Persistent.Base.General { internal class Marker { } }
namespace DevExpress.ExpressApp.Editors { internal class Marker { } }
namespace DevExpress.ExpressApp.Utils { internal class Marker { } }
namespace DevExpress.Utils { internal class Marker { } }
namespace DevExpress.ExpressApp.Actions { internal class Marker { } }
