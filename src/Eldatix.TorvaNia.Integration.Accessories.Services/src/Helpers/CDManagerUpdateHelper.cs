namespace Eldatix.TorvaNia.Integration.Accessories.Services.Helpers
{
    /// <summary>
    /// Stand-in: the CD manager (the terminal's updater program, not part of this build) brings
    /// itself up to date when its commands run (the update agent retries on its "CD.Manager
    /// upgraded" exit code), so there is nothing to update before the checks start.
    /// </summary>
    internal sealed class CDManagerUpdateHelper
    {
        public void UpdateIfNeeded()
        {
        }
    }
}
