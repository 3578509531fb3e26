namespace Eldatix.CD.Manager.Gui
{
    /// <summary>
    /// Marks the state of the advanced settings page that is saved on arrival and restored on going back.
    /// </summary>
    public interface IAdvancedSettingsState
    {
    }
}
