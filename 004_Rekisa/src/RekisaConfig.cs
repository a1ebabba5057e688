using QuaveZa.Framework.AppServer;
using QuaveZa.IO;

namespace Rekisa
{
	/// <summary>
	/// Program-wide settings, shared by every window (app_config.xml under the program's folder).
	/// </summary>
	public class RekisaConfig : AppConfigBase<RekisaConfig>
	{
		public AppServerConfig AppServer = new AppServerConfig();
	}
}
