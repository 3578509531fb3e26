using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Owin;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Module
{
    /// <summary>
    /// Hosts the daily-use access-control controllers on the module's "uri", set up by the module's
    /// own Owin startup.
    /// </summary>
    public sealed class AccessControlDailyUseModuleEntryPoint : CDOwinModuleEntryPoint
    {
        private readonly AccessControlDailyUseStartup _startup = new AccessControlDailyUseStartup();

        protected override void OnStart()
        {
            this.AddEventSource(AccessControlEventSource.Log);
            this.AddEventSource(DailyUseAccessControlEventSource.Log);

            base.OnStart();
        }

        protected override void Configure(IAppBuilder app)
        {
            _startup.Configuration(app);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _startup.Dispose();
        }
    }
}
