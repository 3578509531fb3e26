/*
 * Gives the summary screen its lists of applications, each read live from the shared application
 * selection every time it is accessed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    class InstallationSummaryViewModel : ViewModelBase
    {
        private readonly ApplicationSelectionViewModel _applicationSelection;

        [ImportingConstructor]
        public InstallationSummaryViewModel(ApplicationSelectionViewModel applicationSelection)
        {
            _applicationSelection = applicationSelection;
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToInstall
        {
            // Fresh installs and modifications are merged, with Union dropping duplicates. A
            // modified application therefore shows up here and also in ApplicationsToModify. The
            // query is rebuilt on every read.
            get { return _applicationSelection.ApplicationsToFreshInstall.Union(_applicationSelection.ApplicationsToModify); }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToModify
        {
            get { return _applicationSelection.ApplicationsToModify; }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToUpdate
        {
            get { return _applicationSelection.ApplicationsToUpgrade; }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToRemove
        {
            get { return _applicationSelection.ApplicationsToRemove; }
        }
    }
}
