// Stand-ins for the framework's modules that the project's modules require (not the product's
// code): empty modules, so that the required module lists resolve.
using DevExpress.ExpressApp;

namespace DevExpress.ExpressApp.SystemModule { public class SystemModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Objects { public class BusinessClassLibraryCustomizationModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Chart { public class ChartModule : ModuleBase { } }
namespace DevExpress.ExpressApp.CloneObject { public class CloneObjectModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ConditionalAppearance { public class ConditionalAppearanceModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Kpi { public class KpiModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Notifications { public class NotificationsModule : ModuleBase { } }
namespace DevExpress.ExpressApp.PivotChart { public class PivotChartModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.PivotGrid { public class PivotGridModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ReportsV2 { public class ReportsModuleV2 : ModuleBase { } }
namespace DevExpress.ExpressApp.Scheduler { public class SchedulerModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.ScriptRecorder { public class ScriptRecorderModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.StateMachine { public class StateMachineModule : ModuleBase { } }
namespace DevExpress.ExpressApp.TreeListEditors { public class TreeListEditorsModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.Validation { public class ValidationModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ViewVariantsModule { public class ViewVariantsModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Workflow { public class WorkflowModule : ModuleBase { } }
namespace XAF.LinqToXpo { public class XafLinqToXpoModule : ModuleBase { } }
