using System.Collections.Generic;

namespace Eldatix.AP.Store.Common.Tracking
{
    /// <summary>
    /// Result of one installation run with the action taken on each application.
    /// </summary>
    public class InstallationSummaryTrackingData
    {
        public string Result { get; set; }

        public List<ApplicationAction> Applications { get; set; }
    }
}
