/*
 * Offers a maintenance action that rebuilds module data while the services are stopped. After the
 * user confirms, a background task stops the client and server and runs the upgrade scripts of
 * every installed server module. It then starts the server and restarts the client only if
 * StopClient returned true, reporting four progress steps. On failure it reports the error and
 * still tries to restart the services. IsBusy blocks the command from the click until the task
 * ends.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Eldatix.AP.Presentation.Help;

using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Services;
using Eldatix.CD.Admin.Client.ViewModels;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Extensions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    [Export]
    public class MaintenanceViewModel : ViewModelBase
    {
        private readonly IAdveonServiceController _adveonServiceController;
        private readonly IOperationProgressNotificationService _notificationService;
        private bool _isRecalculateAvailable;

        [ImportingConstructor]
        public MaintenanceViewModel(IEventAggregator eventAggregator, IHelpProvider helpProvider, IAdveonServiceController adveonServiceController, 
            AdveonInstallInfo installInfo, IOperationProgressNotificationService notificationService)
            : base("Menu_Maintenance", eventAggregator, helpProvider)
        {
            _adveonServiceController = adveonServiceController;
            _notificationService = notificationService;
            // Read once here; nothing below updates it.
            IsRecalculateAvailable = installInfo.IsServerInstalled();
            RecalculateCommand = new DelegateCommand(Recalculate, () => !IsBusy);
        }

        private void Recalculate()
        {
            // Set before the confirmation dialog so the command's predicate reports false while
            // the dialog is open. The cancel path clears it again.
            IsBusy = true;

            var sb = new StringBuilder();
            sb.AppendLine(CultureResources.GetTranslatedString("ServerRestartConfirmationMessage"));
            sb.AppendLine(CultureResources.GetTranslatedString("WantToContinue"));
            if (!ShowDialogHelper.ShowMessageConfirmation(sb.ToString(), CultureResources.GetTranslatedString("DialogTitle_Warning")))
            {
                IsBusy = false;
                return;
            }

            // The stops, scripts and starts run on a thread pool thread, so Recalculate returns as
            // soon as the task is queued.
            Task.Run(() =>
            {
                var result = false;
                try
                {
                    // Announces four steps and uses the client stop as the first message. The
                    // progress calls that follow are numbered 1 to 4.
                    _notificationService.NotifyOperationStarted(string.Format(CultureResources.GetTranslatedString("Stopping"),
                        CultureResources.GetTranslatedString("AdveonClient")), 4);
                    // When true, the client is started again later, both on success and in the
                    // error path.
                    result = _adveonServiceController.StopClient();
                    _notificationService.NotifyOperationProgress(string.Format(
                        CultureResources.GetTranslatedString("Stopping"), CultureResources.GetTranslatedString("AdveonServer")), 1);
                    _adveonServiceController.StopServer();

                    // Runs only after both services have been stopped.
                    _notificationService.NotifyOperationProgress(CultureResources.GetTranslatedString("RecalculatingLucene"), 2);
                    // Perform steps to recalculate lucene index
                    RunModuleDataRepairScripts();

                    _notificationService.NotifyOperationProgress(string.Format(
                        CultureResources.GetTranslatedString("Starting"), CultureResources.GetTranslatedString("AdveonServer")), 3);
                    _adveonServiceController.StartServer();

                    if(result)
                    {
                        _notificationService.NotifyOperationProgress(string.Format(
                            CultureResources.GetTranslatedString("Starting"), CultureResources.GetTranslatedString("AdveonClient")), 4);
                        _adveonServiceController.StartClient();
                    }

                    _notificationService.NotifyOperationFinished(CultureResources.GetTranslatedString("Logging_Done"));
                }
                catch (Exception ex)
                {
                    // Any exception skips the remaining steps; the services are still started again.
                    _notificationService.NotifyOperationError(ex.Message);
                    // The restart has its own try so a failed start is also reported instead of
                    // escaping the task. If StartServer caused the first error, it is attempted
                    // once more here.
                    try
                    {
                        _adveonServiceController.StartServer();
                        if (result)
                        {
                            _adveonServiceController.StartClient();
                        }
                    }
                    catch (Exception startEx)
                    {
                        _notificationService.NotifyOperationError(startEx.Message);
                    }
                }
                finally
                {
                    // The task runs off the UI thread, so IsBusy is reset through the Dispatcher.
                    // Being in finally, this happens after success and failure alike.
                    Dispatcher.Invoke(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
            
        }

        public DelegateCommand RecalculateCommand { get; private set; }
        
        public bool IsRecalculateAvailable
        {
            get { return _isRecalculateAvailable; }
            set { if (value != _isRecalculateAvailable) { _isRecalculateAvailable = value; OnPropertyChanged(() => IsRecalculateAvailable); } }
        }

        protected override string GetHelpId()
        {
            return AdminClientHelpIdMap.Maintenance;
        }

        /// <summary>
        /// Reads the packages in the local repository under the Program data folder, keeps only
        /// ServerModule packages and converts them to module entries. It then runs their Upgrade
        /// scripts with no arguments. Execute runs synchronously, so the server stays stopped until
        /// it returns.
        /// </summary>
        private void RunModuleDataRepairScripts()
        {
            var installedModules = PackageRepository.FromLocalPath(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Program))
                .GetPackages().Where(x => x.PackageType == PackageType.ServerModule).Select(x => x.ToModuleEntry());
            var executer = new ModuleScriptsExecutor(false, ScriptType.Upgrade, new IArgument[] { }, installedModules.ToArray());
            executer.Execute();
        }
    }

}
