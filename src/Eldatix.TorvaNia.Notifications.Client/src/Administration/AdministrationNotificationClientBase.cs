/*
 * Gives administration notification clients one place to build their routes. Each subclass names
 * its controller, and the calling method's name completes the path. The base posting methods
 * receive that path together with the administration base URI, the admin portal token provider and
 * the hub paths.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Security;

    public abstract class AdministrationNotificationClientBase : NotificationClientBase
    {
        /// <summary>
        /// The default hub path comes first, followed by any configured alternatives; a null
        /// setting adds nothing.
        /// </summary>
        private static readonly string[] AllApis =
            new[] { "AdministrationNotification" }.Concat(ConnectivitySettings.Instance.SignalRCoreHubAlternativePaths ?? Enumerable.Empty<string>()).ToArray();

        private string _controller;

        public AdministrationNotificationClientBase(string controller)
            : base(ConnectivitySettings.Instance.AdministrationBaseUri, TokenProviderFactory.AdminPortalInstance, AllApis)
        {
            this._controller = controller;
        }

        protected void PostNotification<T>(T data, [CallerMemberName] string method = null)
        {
            base.PostNotification("/" + this._controller + "/" + method, data);
        }

        protected Task PostNotificationAsync<T>(T data, CancellationToken cancellationToken, [CallerMemberName] string method = null)
        {
            // Replace removes every occurrence of "Async", so NotifyFooAsync in controller Bar
            // posts to "/Bar/NotifyFoo", the same route as the synchronous NotifyFoo.
            return this.PostNotificationAsync("/" + this._controller + "/" + method.Replace("Async", string.Empty), data, cancellationToken);
        }
    }
}
