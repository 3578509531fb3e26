/*
 * Parses a downloaded image payload into the entity thumbnail and item image storages of a
 * DownloadImagesContext, then logs the result for the customer and device.
 */
using System.IO;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class ConsumeImagesDataCommand : DownloadAndParseSynchronizationDataCommand
    {
        private readonly DownloadImagesContext _context;
        private readonly int _customerId;
        private readonly string _deviceId;

        /// <summary>
        /// Only the client, data-id provider and consumer go to
        /// DownloadAndParseSynchronizationDataCommand, while the context and identifiers stay in
        /// this class.
        /// </summary>
        public ConsumeImagesDataCommand(DownloadImagesContext context, int customerId, string deviceId, ISynchronizationHttpClient client, Func<string> dataIdProvider, Action<long> dataConsumer) : base(client, dataIdProvider, dataConsumer)
        {
            _context = context;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        protected override void ParseSynchronizationData(Stream stream)
        {
            var data = new ImagesDataTransferContext(
                                _context.EntityThumbnails.GetStorage(),
                                _context.ItemImages.GetStorage()
                                );
            // Asks for the Diff data format explicitly instead of using the default overload that
            // the full-domain command uses.
            data.Deserialize(stream, null, true, SynchronizationDataFormat.Diff);
            StockEventSource.DailyUseInstanceLog.ImagesDataParsed(_customerId, _deviceId, data.ToString());
        }
    }
}
