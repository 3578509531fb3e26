namespace Eldatix.AP.Presentation.Wizard
{
    /// <summary>
    /// Outcome of a wizard: Unknown until it is done or cancelled.
    /// </summary>
    public enum WizardResult
    {
        Unknown,
        Done,
        Cancel
    }
}
