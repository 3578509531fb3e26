namespace Eldatix.AP.Presentation.Wizard.Item
{
    /// <summary>
    /// One step of a wizard; it is activated when shown and deactivated when left.
    /// </summary>
    public interface IWizardItem : IWizardItemData
    {
        void Activate();

        void Deactivate();
    }
}
