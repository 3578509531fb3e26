namespace Eldatix.TorvaNia.Domain.Model.Validation
{
    /// <summary>
    /// A Critical message makes the validation result invalid.
    /// </summary>
    public enum ValidationStatus
    {
        Warning,
        Critical,
    }
}
