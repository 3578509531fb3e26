namespace Eldatix.CD.Manager.Gui.Navigation
{
    using System.Windows;

    /// <summary>
    /// Moves the main window between pages and shows pop-up dialogs.
    /// </summary>
    public interface INavigationService
    {
        T NavigateToView<T>(NavigationAnimation animation) where T : INavigatableView;

        void NavigateToExistingView(INavigatableView existingView, NavigationAnimation animation);

        void ShowPopup(string title, object content);

        void ShowError(string title, string content);

        void ShowSaveLogs(string title, Window owner = null);
    }
}
