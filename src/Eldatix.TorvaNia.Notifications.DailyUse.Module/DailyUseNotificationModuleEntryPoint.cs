using System;
using System.Threading.Tasks;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.Notifications;
using Eldatix.TorvaNia.Notifications.DailyUse;
using Microsoft.Owin;
using Owin;

namespace Eldatix.TorvaNia.Notifications.DailyUse.Module
{
    /// <summary>
    /// Hosts the daily-use notification server (hub and notifications Web API) through its Owin startup, on the
    /// module's "uri". The uri's path is the application's path, as a web server hosts it under
    /// /DailyUseNotification: the hub answers at {uri}DailyUseNotification and the actions at {uri}Notifications/{action}.
    /// </summary>
    public sealed class DailyUseNotificationModuleEntryPoint : CDOwinModuleEntryPoint
    {
        private DailyUseNotificationStartUp _startup;

        protected override void OnStart()
        {
            this.AddEventSource(NotificationEventSource.Log);

            base.OnStart();
        }

        protected override void Configure(IAppBuilder app)
        {
            var applicationPath = new Uri(this.Context.RequiredSettings["uri"]).AbsolutePath.TrimEnd('/');
            if (applicationPath.Length > 0)
            {
                app.Use(typeof(ApplicationPathMiddleware), applicationPath);
            }

            _startup = new DailyUseNotificationStartUp();
            _startup.Configuration(app);
        }

        protected override void OnStop()
        {
            base.OnStop();

            _startup?.Dispose();
        }

        /// <summary>
        /// Moves the application's path from the request path to its base path.
        /// </summary>
        private sealed class ApplicationPathMiddleware : OwinMiddleware
        {
            private readonly string _path;

            public ApplicationPathMiddleware(OwinMiddleware next, string path)
                : base(next)
            {
                _path = path;
            }

            public override Task Invoke(IOwinContext context)
            {
                var path = context.Request.Path.Value ?? string.Empty;
                if (path.StartsWith(_path, StringComparison.OrdinalIgnoreCase) && (path.Length == _path.Length || path[_path.Length] == '/'))
                {
                    context.Request.PathBase = new PathString(context.Request.PathBase.Value + _path);
                    context.Request.Path = new PathString(path.Substring(_path.Length));
                }

                return Next.Invoke(context);
            }
        }
    }
}
