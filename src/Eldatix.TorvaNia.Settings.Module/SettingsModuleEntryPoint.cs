using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Settings.Crosscutting;
using Eldatix.TorvaNia.Settings.Controllers;
using Owin;

namespace Eldatix.TorvaNia.Settings.Module
{
    /// <summary>
    /// Hosts the settings controllers on the module's "uri" through the settings Owin startup, which
    /// sets up its own Web API; the database is prepared (or its migrations disabled) before the web app starts.
    /// </summary>
    public sealed class SettingsModuleEntryPoint : CDOwinModuleEntryPoint
    {
        private SettingsStartup _startup;

        protected override void OnStart()
        {
            this.AddEventSource(TorvaNiaEventSource.Log);
            this.AddEventSource(SettingsEventSource.Log);

            SettingsStartup.OnStart();

            base.OnStart();
        }

        protected override void Configure(IAppBuilder app)
        {
            _startup = new SettingsStartup();
            _startup.Configuration(app);
        }

        protected override void OnStop()
        {
            base.OnStop();

            _startup?.Dispose();
        }
    }
}
