/*
 * Creates install UI objects on the thread that constructed this factory, which is exported for
 * composition as IInstallUiFactory.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.IInstallUI;

namespace Eldatix.CD.Manager.Gui.Helpers
{
    [Export(typeof(IInstallUiFactory))]
    public class InstallUiFactory : AbstractInstallUiFactory
    {
        private readonly Dispatcher _dispatcher;

        public InstallUiFactory()
        {
            // Captures the dispatcher of the constructing thread, so the factory must be created
            // on the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected override object CreateInstallUiInstance(Type installUiType)
        {
            object installUi = null;
            // Invoke blocks until creation finishes, so installUi is set before it is returned.
            _dispatcher.Invoke(() =>
            {
                installUi = Activator.CreateInstance(installUiType);
            });
            return installUi;
        }
    }
}
