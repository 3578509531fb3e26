/*
 * Starts the shell by logging the URL ACL and SSL certificate listings, with any failure logged
 * instead of thrown. It then runs the WPF App on its own thread and exits the process when the app
 * ends.
 */
using System;
using System.Threading;
using Eldatix.CD.Module;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell {
    public class ModuleEntryPoint : CDModuleEntryPoint {

        public static void Main() {
        }

        protected override void Run() {
            LogUrlAcl();
            LogSslCert();

            var uiThread = new Thread(() => {
                var app = new App();
                app.InitializeComponent();
                app.Run();
            });
            // WPF needs a single-threaded apartment. Because this foreground thread is joined
            // here, Run blocks until the app's Run returns.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = false;
            uiThread.Start();
            uiThread.Join();
            // Ends the process with code 0 even if other foreground threads are still running.
            Environment.Exit(0);
        }

        private void LogUrlAcl() {
            try {
                ShellEventSource.Log.UrlaclListing(NetHelper.GetUrlAcl());
            } catch (Exception e) {
                ShellEventSource.Log.ListingUrlaclFailed(e.ToString());
            }
        }

        private void LogSslCert() {
            try {
                ShellEventSource.Log.SslCertListing(NetHelper.GetSslCert());
            } catch (Exception e) {
                ShellEventSource.Log.ListingSslCertFailed(e.ToString());
            }
        }
    }
}
