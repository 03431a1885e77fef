using DevExpress.ExpressApp;

namespace TPS8.Module.Win
{
    /// <summary>
    /// The Windows module: its assembly holds the import, list summary and SKU selector controllers.
    /// </summary>
    public sealed class TPS8WinModule : ModuleBase
    {
        public TPS8WinModule()
        {
            this.RequiredModuleTypes.Add(typeof(TPS8.Module.TPS8Module));
        }
    }
}
