/*
 * Shows the errors that the installation planner found and stops the wizard from moving forward.
 * Each time the page is entered, OnNavigate copies the planner's current errors into the bound
 * Errors collection. Back is the only way out: it returns to application selection with a
 * swipe-right animation, where the user can change the choice. Logs can be saved from this page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    class InstallationPlanErrorsViewModel : NavigatableViewModel
    {
        private readonly IInstaller _installer;

        [ImportingConstructor]
        public InstallationPlanErrorsViewModel(INavigationService navigationService, IInstaller installer, GlobalConfiguration globalConfiguration) : 
            base(navigationService, globalConfiguration)
        {
            _installer = installer;
            // A single collection instance is kept for the life of the view model; OnNavigate
            // refills it, so bindings stay attached to the same object.
            Errors = new ObservableCollection<Error>();
            SaveLogsCommand = new RelayCommand<object>(SaveLogs, CanSaveLogs);
        }

        public ObservableCollection<Error> Errors { get; set; }


        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            // Paired with CanGoForwardAsync returning false: an installation plan that has errors
            // cannot be carried out.
            throw new NotSupportedException("Installation is not supported when there are some errors in installation plan.");
        }

        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            // Returns to application selection, the only way out of this page, so the user can
            // change the selection that produced the errors.
            NavigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.SwipeRight);
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public override string ForwardCommandText { get { return LocalizedStrings.Finish; } }
        public override string BackCommandText { get { return LocalizedStrings.Back; } }

        public override void OnNavigate()
        {
            OnPropertyChanged();
            // Cleared before refilling so that coming back to the page does not pile up errors
            // from earlier visits.
            Errors.Clear();
            foreach (var error in _installer.InstallationPlanner.Errors)
            {
                Errors.Add(error);
            }
        }

        public RelayCommand<object> SaveLogsCommand { get; set; }

        private void SaveLogs(object target)
        {
            NavigationService.ShowSaveLogs(LocalizedStrings.SaveLogs, null);
        }

        private bool CanSaveLogs(object target)
        {
            return true;
        }
    }
}
