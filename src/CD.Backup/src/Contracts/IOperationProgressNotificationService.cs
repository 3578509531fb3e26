namespace Eldatix.CD.Backup.Contracts
{
    /// <summary>
    /// NotifyOperationStarted supplies totalSteps. NotifyOperationProgress then reports currentStep
    /// against that total.
    /// </summary>
    public interface IOperationProgressNotificationService
    {
        /// <summary>
        /// Notify that the operation has begun
        /// </summary>
        void NotifyOperationStarted(string message, int totalSteps);

        /// <summary>
        /// Notify that the operation progress;
        /// </summary>
        void NotifyOperationProgress(string message, int currentStep);

        /// <summary>
        /// Notify that the operation finished 
        /// </summary>
        void NotifyOperationFinished(string message);

        /// <summary>
        /// Notify that the operation encounteres an error
        /// </summary>
        void NotifyOperationError(string message);
    }
}
