namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Model
{
    /// <summary>
    /// What the window shows: the loading panel while the shop-floor address is not reachable, then the browser.
    /// </summary>
    public enum CurrentView
    {
        Loading,
        Browser
    }
}
