/*
 * Fills the pick-list collections of a shared synchronization context from a synchronization data
 * stream. The client, data id provider and consumer go unchanged to the base command, and this
 * class only overrides ParseSynchronizationData to read the stream.
 */
using System;
using System.IO;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class ConsumePickListsSynchronizationDataCommand : DownloadAndParseSynchronizationDataCommand
    {
        /// <summary>
        /// Kept only for ParseSynchronizationData, which takes its target storages from it.
        /// </summary>
        private readonly PickListsSynchronizationContext _context;

        public ConsumePickListsSynchronizationDataCommand(
            PickListsSynchronizationContext context,
            ISynchronizationHttpClient client,
            Func<string> dataIdProvider,
            Action<long> dataConsumer)
            : base(client, dataIdProvider, dataConsumer)
        {
            _context = context;
        }

        protected override void ParseSynchronizationData(Stream stream)
        {
            // One Deserialize call fills the storages of all five pick-list collections from the
            // same stream.
            SynchronizationExtension.Deserialize(new PickListsSynchronizationDataTransferContext(
                _context.PickLists.GetStorage(),
                _context.PickListItems.GetStorage(),
                _context.PickListCAs.GetStorage(),
                _context.PickListUsers.GetStorage(),
                _context.PickListUserGroups.GetStorage()),
                stream);
        }
    }
}
