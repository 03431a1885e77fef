using DevExpress.ExpressApp;

namespace CYNOLOR.Module.Win
{
	/// <summary>
	/// The Windows module: its assembly holds the promotion volume planner.
	/// </summary>
	public sealed class CYNOLORWinModule : ModuleBase
	{
		public CYNOLORWinModule()
		{
			this.RequiredModuleTypes.Add(typeof(CYNOLOR.Module.TPS12Module));
		}
	}
}
