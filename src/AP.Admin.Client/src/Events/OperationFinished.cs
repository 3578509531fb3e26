/*
 * Prism event for the end of an operation; its message carries a success flag and closing text.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Eldatix.CD.Admin.Client.Events
{
    public class OperationFinished : PubSubEvent<OperationFinishedMessage>
    {
    }

    public class OperationFinishedMessage
    {
        public bool IsSuccess { get; set; }

        public string StepMessage { get; set; }
    }
}
