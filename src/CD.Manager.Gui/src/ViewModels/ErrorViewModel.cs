/*
 * Backs the error page in the navigation flow: it shows a message with an optional header and
 * offers a command that saves logs. Forward navigation is disabled and does nothing, so the only
 * way out is back, which shuts the application down with exit code 1.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using System.Windows;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    internal class ErrorViewModel : NavigatableViewModel
    {
        private string _message;
        private bool _showHeader;

        [ImportingConstructor]
        public ErrorViewModel(
            INavigationService navigationService, GlobalConfiguration globalConfiguration)
            : base(navigationService, globalConfiguration)
        {
            // CanSaveLogs returns true, so the command is always enabled.
            SaveLogsCommand = new RelayCommand<object>(SaveLogs, CanSaveLogs);

            // The header is shown unless a caller turns it off.
            _showHeader = true;
        }

        /// <summary>
        /// Change notification is raised only when the new text differs from the current one.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                {
                    return;
                }

                _message = value;
                OnPropertyChanged();
            }
        }

        public bool ShowHeader
        {
            get { return _showHeader; }
            set
            {
                if (_showHeader == value)
                {
                    return;
                }

                _showHeader = value;
                OnPropertyChanged();
            }
        }

        public RelayCommand<object> SaveLogsCommand { get; set; }
        
        /// <summary>
        /// A no-op, since CanGoForwardAsync always reports false.
        /// </summary>
        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The shutdown is queued on the UI thread, and the returned task is already complete
        /// without waiting for it.
        /// </summary>
        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            InvokeOnUIThread(() => Application.Current.Shutdown(1));
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        
        private void SaveLogs(object target)
        {
            // The dialog is owned by the window that hosts this view's control, or has no owner
            // when no control is attached.
            this.NavigationService.ShowSaveLogs(LocalizedStrings.SaveLogs, this.Control != null ? Window.GetWindow(this.Control) : null);
        }
        
        private bool CanSaveLogs(object target)
        {
            return true;
        }
        
        /// <summary>
        /// Getter-only and never assigned in this class, so it stays null.
        /// </summary>
        public override string ForwardCommandText { get; }

        public override string BackCommandText => LocalizedStrings.Close;
    }
}
