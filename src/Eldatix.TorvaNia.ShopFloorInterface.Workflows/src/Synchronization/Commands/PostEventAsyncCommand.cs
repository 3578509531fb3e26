/*
 * Sends one array of client events for a customer through the events client. It blocks on Wait
 * until the request finishes, so a failed post surfaces from the command as an AggregateException.
 */
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class PostEventAsyncCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly IEventsClient _client;
        private readonly ClientEvent[] _events;
        private readonly int _customerId;

        #endregion Fields

        #region Constructor

        public PostEventAsyncCommand(
            IEventsClient eventsClient,
            ClientEvent[] events,
            int customerId)
        {
            _client = eventsClient;
            _events = events;
            _customerId = customerId;
        }

        #endregion Constructor

        #region Programmer's Interface

        protected override void OnExecute()
        {
            _client.PostClientEventsAsync(_events, _customerId, Token).Wait();
        }

        #endregion Programmer's Interface
    }
}
