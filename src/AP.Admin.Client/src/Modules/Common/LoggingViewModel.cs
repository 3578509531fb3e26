/*
 * Lets the administrator switch verbose logging on or off and export the logs. Saving first
 * rewrites the log level in the server config files listed in the ConfigFiles section and in the
 * client appender configs. It then stores the choice in the VerboseLogging app setting. Last, it
 * stops the client and server, starts the server, and starts the client only if StopClient
 * returned true, reporting five progress steps. Exporting hands off to LogExporter and reports
 * completion or the error message.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Configuration;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Localization;
using Eldatix.CD.Admin.Client.Services;
using Eldatix.CD.Admin.Client.ViewModels;
using Eldatix.CD.Backup.Logging;
using Eldatix.CD.Logging.Export;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    [Export]
    public class LoggingViewModel : ViewModelBase
    {
        /// <summary>
        /// App setting key whose value is passed to AppenderConfig.Load to find the client logging
        /// config files.
        /// </summary>
        private const string ClientLoggingConfigFilesKey = @"ClientLoggingConfigFiles";
        private readonly IAdveonServiceController _adveonServiceController;
        private bool _isDebugModeEnabled;
        private readonly IOperationProgressNotificationService _notificationService;

        public bool IsDebugModeEnabled
        {
            get { return _isDebugModeEnabled; }
            set { if (_isDebugModeEnabled != value) { _isDebugModeEnabled = value; OnPropertyChanged(() => IsDebugModeEnabled); } }
        }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand SaveLogsCommand { get; private set; }

        [ImportingConstructor]
        public LoggingViewModel(IEventAggregator eventAggregator, IAdveonServiceController adveonServiceController,
            IOperationProgressNotificationService notificationService, IHelpProvider helpProvider)
            : base("Logging_Title", eventAggregator, helpProvider)
        {
            _adveonServiceController = adveonServiceController;
            _notificationService = notificationService;

            // The initial checkbox state comes from the saved VerboseLogging setting, with false
            // passed as the default.
            IsDebugModeEnabled = ConfigurationPersister.LoadAppSetting("VerboseLogging", false);

            SaveCommand = new DelegateCommand(SaveCommandExecute, () => !IsBusy);
            SaveLogsCommand = new DelegateCommand(SaveLogsCommandExecute, () => !IsBusy);
        }

        private async void SaveLogsCommandExecute()
        {
            _notificationService.NotifyOperationStarted(CultureResources.GetTranslatedString("Logging_SavingLogs"), 1);

            try
            {
                // Any failure here, including one thrown by LogExporter, ends up in the catch and
                // is shown as the raw exception message.
                await LogExporter.ExportLogsUiAsync(LocalizedStrings.LogFilesFilter, LocalizedStrings.SaveLogsDialogTitle, App.Brand.Name, true);

                _notificationService.NotifyOperationFinished(CultureResources.GetTranslatedString("Logging_Done"));
                
                BackupEventSource.Log.Info("Adveon logs exported");
            }
            catch (Exception ex)
            {
                BackupEventSource.Log.Error("Log export", ex);

                _notificationService.NotifyOperationError(ex.Message);
            }
        }

        private async void SaveCommandExecute()
        {
            try
            {
                // IsBusy is set first so both command predicates report false while the sequence
                // runs, and finally clears it even after an error.
                IsBusy = true;

                var enable = IsDebugModeEnabled;

                // The operation has five steps: gathering config files is step 1, then stopping
                // the client, stopping the server, starting the server and starting the client are
                // steps 2 to 5.
                _notificationService.NotifyOperationStarted(CultureResources.GetTranslatedString("Logging_UpdatingLoggingLevel"), 5);
                _notificationService.NotifyOperationProgress(CultureResources.GetTranslatedString("Logging_GatheringConfigFiles"), 1);
                // The files are rewritten on a worker thread. If that throws, the outer catch
                // reports the error, the setting is not saved and no service is touched.
                await Task.Factory.StartNew(() => UpdateConfigFiles(IsDebugModeEnabled));

                ConfigurationPersister.SaveAppSetting("VerboseLogging", enable);

                bool clientStarted = false;
                // StopClient's return value decides whether the client is started again at the
                // end. If StopClient throws, TryAction swallows the error and clientStarted stays
                // false.
                await TryAction(() => { clientStarted = _adveonServiceController.StopClient(); }, 
                    @"Stopping", @"AdveonClient", 2);
                await TryAction(() => _adveonServiceController.StopServer(), 
                    @"Stopping", @"AdveonServer", 3);
                await TryAction(() => _adveonServiceController.StartServer(), 
                    @"Starting", @"AdveonServer", 4);

                if (clientStarted)
                {
                    await TryAction(() => _adveonServiceController.StartClient(), @"Starting", 
                        @"AdveonClient", 5);
                }

                _notificationService.NotifyOperationFinished(CultureResources.GetTranslatedString("Logging_Done"));
            }
            catch (Exception ex)
            {
                BackupEventSource.Log.Error("Logging enabled: {0}", IsDebugModeEnabled, ex);

                _notificationService.NotifyOperationError(string.Format(CultureResources.GetTranslatedString("Logging_Error"), ex.Message));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Posts the progress text for one service step, then runs the step on a worker thread. The
        /// text is the translated message formatted with the translated part, for example Stopping
        /// with AdveonServer. Errors are logged and shown but not rethrown, so the caller goes on
        /// with the next step.
        /// </summary>
        private async Task TryAction(Action action, string message, string part, int step)
        {
            try
            {
                _notificationService.NotifyOperationProgress(
                    string.Format(CultureResources.GetTranslatedString(message), CultureResources.GetTranslatedString(part)), step);
                await Task.Factory.StartNew(action);
            }
            catch (Exception ex)
            {
                BackupEventSource.Log.Error("Logging", ex);

                _notificationService.NotifyOperationError(string.Format(CultureResources.GetTranslatedString("Logging_Error"), ex.Message));
            }
        }

        /// <summary>
        /// Server files are updated before the client appender configs, and an exception in either
        /// stops the rest.
        /// </summary>
        private void UpdateConfigFiles(bool verboseLogging)
        {
            UpdateServerConfigFiles(verboseLogging);
            UpdateClientConfigFile(verboseLogging);
        }

        /// <summary>
        /// For each configured entry, picks VerboseValue or StandardValue and writes it to every
        /// file matching FilePattern. A pattern that matches no file changes nothing.
        /// </summary>
        private void UpdateServerConfigFiles(bool verboseLogging)
        {
            var section = ConfigFilesSection.GetSection();

            foreach (ConfigFileElement item in section.ConfigFiles)
            {
                var logLevel = verboseLogging ? item.VerboseValue : item.StandardValue;
                
                foreach (var file in FileHelper.GetFilesByPattern(item.FilePattern))
                {
                    BackupEventSource.Log.Info("Modifying log setting in {0}", file);
                
                    // The extension check ignores case, so .JSON files also take this path. Every
                    // other file is treated as XML.
                    if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                    {
                        // Json
                        JObject json;
                        // The reader is closed before saving so the same file can be written back.
                        using (var reader = new StreamReader(file))
                        {
                            json = JObject.Parse(reader.ReadToEnd());
                        }

                        // For JSON, the XPath value serves as the name of a top-level property,
                        // which must already exist. Otherwise Property returns null and the
                        // assignment throws.
                        json.Property(item.XPath).Value = new JValue(logLevel);
                        
                        json.Save(file);
                    }
                    else
                    {
                        // Xml
                        var doc = XDocument.Load(file);
                        doc.SetValueByXPath(item.XPath, logLevel);
                        doc.Save(file);
                    }
                }
            }
        }

        private void UpdateClientConfigFile(bool verboseLogging)
        {
            // Each appender config found through the ClientLoggingConfigFiles setting updates
            // itself to the chosen level.
            var allAppenderConfigs = AppenderConfig.Load(ConfigurationManager.AppSettings[ClientLoggingConfigFilesKey]);
            foreach (var currentAppenderConfig in allAppenderConfigs)
            {
                BackupEventSource.Log.Info("Modifying log setting in {0}", currentAppenderConfig.FileName);
                currentAppenderConfig.Update(verboseLogging);
            }
        }

        protected override string GetHelpId()
        {
            return AdminClientHelpIdMap.Logging;
        }
    }
}
