namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Localization;
    using Navigation;
    using Eldatix.CD.Logging.Export;
    using Eldatix.CD.Manager.Configuration;
    using Eldatix.CD.Manager.Gui.Views;

    /// <summary>
    /// Manages the users interaction with the control for saving logs.
    /// </summary>
    [Export]
    internal class SaveLogsViewModel : NavigatableViewModel
    {
        /// <summary>
        /// Message accumulates one line per export stage; this class only ever appends to it.
        /// </summary>
        private string _message;
        private bool _showHeader;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveLogsViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The instance of navigation service.</param>
        /// <param name="globalConfiguration">The instance of global configuration.</param>
        [ImportingConstructor]
        public SaveLogsViewModel(INavigationService navigationService, GlobalConfiguration globalConfiguration)
            : base(navigationService, globalConfiguration)
        {
        }

        /// <summary>
        /// Gets or sets the text that is presented with the control.
        /// </summary>
        public string Message
        {
            get
            {
                return this._message;
            }

            set
            {
                if (this._message == value)
                {
                    return;
                }

                this._message = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to flag if the control showing a header.
        /// </summary>
        public bool ShowHeader
        {
            get
            {
                return this._showHeader;
            }

            set
            {
                if (this._showHeader == value)
                {
                    return;
                }

                this._showHeader = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether close action is availabel.
        /// </summary>
        public bool CloseEnabled { get; private set; }

        /// <summary>
        /// Gets or sets the action which will be performed way back.
        /// </summary>
        public Action GoBackAction { get; set; }

        /// <summary>
        /// This functionality is not supported.
        /// </summary>
        /// <param name="target">Not supported.</param>
        /// <param name="cancellationToken">Not supported.</param>
        /// <returns>Not supported.</returns>
        /// <exception cref="NotSupportedException">Exception cause for not supported.</exception>
        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This functionality is not supported.
        /// </summary>
        /// <param name="target">Not supported.</param>
        /// <param name="cancellationToken">Not supported.</param>
        /// <returns>Always false.</returns>
        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Performs the go-back navigational action by raising the <see cref="GoBackAction" /> event.
        /// </summary>
        /// <param name="target">The indication target for navigation back.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task which is completed once the action has been performed.</returns>
        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            // When GoBackAction is unset, the call does nothing and the task still completes.
            this.GoBackAction?.Invoke();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Checks whether the go-back navigational action can be performed.
        /// </summary>
        /// <param name="target">The indication target for navigation back.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns><c>true</c> when closing is enabled.</returns>
        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            // Going back follows CloseEnabled, which is false only while SaveLogsAsync is running.
            return Task.FromResult(this.CloseEnabled);
        }

        /// <summary>
        /// Saves the application logs.
        /// </summary>
        /// <returns>Action task.</returns>
        public async Task SaveLogsAsync()
        {
            try
            {
                // CloseEnabled raises no change notification; the finally block re-enables it and
                // then calls RefreshNavigation, so navigation queries CanGoBackAsync again.
                this.CloseEnabled = false;

                await LogExporter.ExportLogsUiAsync(LocalizedStrings.LogFilesFilter,
                    LocalizedStrings.SaveLogsDialogTitle,
                    GlobalConfiguration.Brand.Id,
                    true,
                    (progress, aux) =>
                    {
                        switch (progress)
                        {
                            case LogExporterProgress.PromptingArchiveName:
                                this.Message += Localization.LocalizedStrings.LogExporterProgressArchiveNamePrompting;
                                this.Message += Environment.NewLine;
                                break;

                            case LogExporterProgress.Collecting:
                                Mouse.OverrideCursor = Cursors.Wait;
                                this.Message += Localization.LocalizedStrings.LogExporterProgressCollecting;
                                this.Message += Environment.NewLine;
                                break;

                            case LogExporterProgress.Archived:
                                // aux replaces the placeholder in the final line, and a null aux
                                // removes the placeholder. No newline follows this last line.
                                this.Message += Localization.LocalizedStrings.LogExporterProgressArchived.Replace("%ARCHIVE_FULL_PATH_PLACEHOLDER%", aux);
                                break;
                        }
                    });
            }
            finally
            {
                // Runs even when the export throws, so the wait cursor is always cleared and going
                // back becomes possible again.
                Mouse.OverrideCursor = null;
                this.CloseEnabled = true;

                this.RefreshNavigation();
            }
        }

        /// <summary>
        /// Gets navigation button display text.
        /// </summary>
        public override string ForwardCommandText
        {
            get { return null; }
        }

        /// <summary>
        /// Gets navigation button display text.
        /// </summary>
        public override string BackCommandText
        {
            get { return Localization.LocalizedStrings.Back; }
        }
    }
}
