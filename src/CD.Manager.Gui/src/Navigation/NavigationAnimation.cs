namespace Eldatix.CD.Manager.Gui.Navigation
{
    /// <summary>
    /// SwipeLeft moves forward (the new page comes in from the right), SwipeRight moves back.
    /// </summary>
    public enum NavigationAnimation
    {
        None,
        SwipeLeft,
        SwipeRight,
    }
}
