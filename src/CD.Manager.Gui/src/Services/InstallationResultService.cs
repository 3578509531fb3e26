/*
 * Holds one installation result shared through MEF; SetInstallationResult stores it and the
 * getters read whatever was stored last.
 */
namespace Eldatix.CD.Manager.Gui.Services
{
    using Eldatix.CD.Manager.Installation;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Service provides installation result status and installation end message.
    /// </summary>
    [Export(typeof(IInstallationResultService))]
    internal class InstallationResultService : IInstallationResultService
    {
        /// <summary>
        /// Starts at its default value and changes only through SetInstallationResult, so the
        /// getters should run after that call.
        /// </summary>
        private InstallationResult _installationResult;

        /// <inheritdoc/>
        public InstallationResult GetInstallationResult()
        { 
            return this._installationResult; 
        }

        /// <inheritdoc/>
        public void SetInstallationResult(InstallationResult result)
        {
            // Replaces any earlier result, so only the last call counts.
            this._installationResult = result;
        }

        /// <inheritdoc/>
        public bool GetInstallationSuccessful()
        {
            // Returns true only for InstallationResultType.Successful; any other type gives false.
            return this._installationResult.InstallationResultType == InstallationResultType.Successful;
        }

        /// <inheritdoc/>
        public string GetInstallationMessage()
        {
            return this._installationResult.Message;
        }
    }
}
