/*
 * Immutable result of an installation run: an outcome type, a message and the tracking summary,
 * all set only through the constructor.
 */
using Eldatix.AP.Store.Common.Tracking;

namespace Eldatix.CD.Manager.Installation
{
    public class InstallationResult
    {
        public InstallationResult(InstallationResultType installationResultType, string message, InstallationSummaryTrackingData installationSummary)
        {
            this.InstallationResultType = installationResultType;
            InstallationSummary = installationSummary;
            Message = message;
        }

        public InstallationResultType InstallationResultType { get; }

        public InstallationSummaryTrackingData InstallationSummary { get; }

        public string Message { get; }
    }
}
