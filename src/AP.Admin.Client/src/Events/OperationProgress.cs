/*
 * Prism events for the start and each step of an operation. The start message gives the total step
 * count and progress messages give the current step number, both with display text.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Eldatix.CD.Admin.Client.Events
{
    public class OperationStarted : PubSubEvent<OperationStartedMessage>
    {

    }

    public class OperationProgress : PubSubEvent<OperationProgressMessage>
    {
    }

    public class OperationProgressMessage
    {
        public int CurrentStep { get; set; }

        public string StepMessage { get; set; }
    }

    public class OperationStartedMessage
    {
        public string StepMessage { get; set; }

        public int TotalSteps { get; set; }
    }
}
