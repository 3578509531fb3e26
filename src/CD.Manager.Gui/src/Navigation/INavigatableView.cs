namespace Eldatix.CD.Manager.Gui.Navigation
{
    /// <summary>
    /// A page of the main window, with the view model the navigation tells when the page is shown.
    /// </summary>
    public interface INavigatableView
    {
        NavigatableViewModel ViewModel { get; }
    }
}
