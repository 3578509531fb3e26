/*
 * Deletes one synchronization record on the server by sending an authorized delete to a relative
 * address built from the id that _dataIdProvider returns when the command executes.
 */
using System;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using static System.String;
using static System.Threading.CancellationTokenSource;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class DeleteSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private const string AddressFormat = "Synchronization/Delete/?synchronizationId={0}";
        private readonly Func<string> _dataIdProvider;
        private readonly ISynchronizationHttpClient _client;

        public DeleteSynchronizationDataCommand(Func<string> dataIdProvider, ISynchronizationHttpClient client): base(null)
        {
            _dataIdProvider = dataIdProvider;
            _client = client;
        }

        protected override void OnExecute()
        {
            // The call blocks on Result, and EnsureSuccessStatusCode throws when the response
            // status is not a success, so the command fails.
            _client.DeleteAuthorizedAsync(Format(AddressFormat, _dataIdProvider()), Token).Result.EnsureSuccessStatusCode();
        }
    }
}
