namespace Eldatix.CD.Manager.Gui.Services
{
    using Eldatix.CD.Manager.Installation;

    /// <summary>
    /// Hands the result of the last installation from the progress page to the pages after it.
    /// </summary>
    public interface IInstallationResultService
    {
        InstallationResult GetInstallationResult();

        void SetInstallationResult(InstallationResult result);

        bool GetInstallationSuccessful();

        string GetInstallationMessage();
    }
}
