using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Entity Description
    /// </summary>
    public class InstallationSummaryTrackingEntity : TrackingEntityBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InstallationSummaryTrackingEntity()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InstallationSummaryTrackingEntity(RequestData requestData, ApplicationAction applicationState, string result) : base(requestData)
        {
            // Each entity holds one application action, so a summary with three actions becomes
            // three rows.
            ApplicationId = applicationState.ApplicationId;
            Action = applicationState.Action;
            CurrentVersion = applicationState.CurrentVersion;
            NewVersion = applicationState.NewVersion;
            // Result belongs to the whole installation run and is repeated on every row of the
            // summary.
            Result = result;
        }

        /// <summary>
        /// ID of the application downloaded
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Installer result
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Installed action (install/upgrade/remove)
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Current version
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// New version
        /// </summary>
        public string NewVersion { get; set; }
    }
}
