/*
 * Handles the parsing step for matching items: the stream supplied by the base download command is
 * deserialized into an ImportedMatchingItem array.
 */
using System;
using System.IO;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using static Eldatix.TorvaNia.Synchronization.Infrastructure.SynchronizationExtension;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class DownloadAndParseMatchingItemsDataCommand : DownloadAndParseSynchronizationDataCommand
    {
        private Action<ImportedMatchingItem[]> _parsedDataConsumer;
        public DownloadAndParseMatchingItemsDataCommand(ISynchronizationHttpClient client, Func<string> dataIdProvider, Action<long> dataConsumer,
            Action<ImportedMatchingItem[]> parsedDataConsumer) : base(client, dataIdProvider, dataConsumer)
        {
            _parsedDataConsumer = parsedDataConsumer;
        }

        /// <summary>
        /// The whole array is passed to _parsedDataConsumer in a single call.
        /// </summary>
        protected override void ParseSynchronizationData(Stream stream)
        {
            _parsedDataConsumer(stream.DeserializeData<ImportedMatchingItem[]>());
        }
    }
}
