/*
 * Mutable holder of server and database settings that implements three settings interfaces at
 * once, so one instance can be passed to code expecting any of them.
 */
using Eldatix.CD.Manager.Configuration;

namespace Eldatix.CD.Manager.Gui
{
	public class AdvancedSettingsState : IAdvancedSettingsState, IServerSettings, ISqlResources
	{
		public int ServerPort { get; set; }
		public bool UseLocalAccount { get; set; }
		public string Password { get; set; }
		public string Username { get; set; }
		public bool IsDbManaged { get; set; }
		public bool IsIntegratedAuth { get; set; }
		public string DbUsername { get; set; }
		public string DbPassword { get; set; }
		public string DbServerName { get; set; }
		public string DbInstanceName { get; set; }
	}
}
