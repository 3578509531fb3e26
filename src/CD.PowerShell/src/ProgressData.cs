/*
 * Immutable snapshot of one PowerShell progress record, passed to OnProgress. PercentComplete and
 * SecondsRemaining are null where PowerShell reported -1 for unknown, while a real 0 is kept.
 * RecordType uses this library's own enum rather than PowerShell's type.
 */
namespace Eldatix.CD.PowerShell
{
    public class ProgressData
    {
        internal ProgressData(int activityId, string activity, string operation, int? percent, 
            int? secondsRemaining, string status, ProgressRecordType recordType)
        {
            ActivityId = activityId;
            Activity = activity;
            CurrentOperation = operation;
            PercentComplete = percent;
            SecondsRemaining = secondsRemaining;
            Status = status;
            RecordType = recordType;
        }

        /// <summary>
        /// Identifies the activity the update belongs to, so updates for the same activity can be
        /// grouped.
        /// </summary>
        public int ActivityId { get; }

        public string Activity { get; }
        public string CurrentOperation { get; }
        public int? PercentComplete { get; }
        public int? SecondsRemaining { get; }
        public string Status { get; }
        public ProgressRecordType RecordType { get; }
    }
}
