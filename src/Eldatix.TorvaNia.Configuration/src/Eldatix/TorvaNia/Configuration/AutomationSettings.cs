/*
 * Holds two SQL connection strings under the "Automation" section name. Unlike
 * ConnectivitySettings, the setters store values unchanged in plain backing fields, without
 * passing them through ConnectionStringHelper.
 */
using Eldatix.TorvaNia.Configuration.Helpers;

namespace Eldatix.TorvaNia.Configuration
{
    public class AutomationSettings : Settings<AutomationSettings>
    {
		private string _administrationSqlConnectionString;
        private string _shopFloorInterfaceSqlConnectionString;

        public static AutomationSettings Instance => _settings.Get();
		public AutomationSettings() : base("Automation", null, true) { }

        /// <summary>
        /// Adds no steps to the base initialization; the override only forwards to base.Init.
        /// </summary>
        public override void Init()
        {
            base.Init();
		}

		public string AdministrationSqlConnectionString
		{
			get { return _administrationSqlConnectionString; }
			set { _administrationSqlConnectionString = value;  }
		}

        public string ShopFloorInterfaceSqlConnectionString
        {
            get { return _shopFloorInterfaceSqlConnectionString; }
            set { _shopFloorInterfaceSqlConnectionString = value; }
        }

        private static AutomationSettings _settings = new AutomationSettings();
    }
}
