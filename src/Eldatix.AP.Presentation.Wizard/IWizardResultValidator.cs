namespace Eldatix.AP.Presentation.Wizard.Controller.ResultValidator
{
    /// <summary>
    /// Decides whether the wizard may be finished or cancelled.
    /// </summary>
    public interface IWizardResultValidator
    {
        bool CanCancel();

        bool CanDone();
    }
}
