namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using System.Threading.Tasks;

    internal partial class ApplicationSelectionViewModel
    {
        /// <summary>
        /// Plans the installation of the applications as they are marked, off the UI thread. The page is busy
        /// while the planner runs.
        /// </summary>
        private async Task Plan()
        {
            IsBusy = true;
            try
            {
                await Task.Run(() => _installer.Plan());
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
