using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.PubSubEvents;
using Eldatix.CD.Admin.Client.Events;

namespace Eldatix.CD.Admin.Client.Services
{
    /// <summary>
    /// Publishes the progress of an operation as events; an error finishes the operation as failed.
    /// </summary>
    [Export(typeof(IOperationProgressNotificationService))]
    public class OperationProgressNotificationService : IOperationProgressNotificationService
    {
        private readonly IEventAggregator _eventAggregator;

        [ImportingConstructor]
        public OperationProgressNotificationService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void NotifyOperationStarted(string message, int totalSteps)
        {
            _eventAggregator.GetEvent<OperationStarted>().Publish(new OperationStartedMessage { StepMessage = message, TotalSteps = totalSteps });
        }

        public void NotifyOperationProgress(string message, int currentStep)
        {
            _eventAggregator.GetEvent<OperationProgress>().Publish(new OperationProgressMessage { StepMessage = message, CurrentStep = currentStep });
        }

        public void NotifyOperationFinished(string message)
        {
            _eventAggregator.GetEvent<OperationFinished>().Publish(new OperationFinishedMessage { IsSuccess = true, StepMessage = message });
        }

        public void NotifyOperationError(string message)
        {
            _eventAggregator.GetEvent<OperationFinished>().Publish(new OperationFinishedMessage { IsSuccess = false, StepMessage = message });
        }
    }
}
