/*
 * Contract for reporting an operation's start with its total steps, each step's progress, and its
 * successful or failed end.
 */
namespace Eldatix.CD.Admin.Client.Services
{
    public interface IOperationProgressNotificationService
    {
        void NotifyOperationStarted(string message, int totalSteps);

        void NotifyOperationProgress(string message, int currentStep);

        void NotifyOperationFinished(string message);

        void NotifyOperationError(string message);

    }
}
