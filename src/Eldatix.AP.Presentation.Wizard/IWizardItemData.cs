namespace Eldatix.AP.Presentation.Wizard.Item
{
    /// <summary>
    /// What the wizard header shows of one step.
    /// </summary>
    public interface IWizardItemData
    {
        string Id { get; }
    }
}
