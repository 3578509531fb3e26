/*
 * Uploads a device's DeviceInformation through the stock OData client and blocks until the call
 * finishes. Nothing is sent when the device or its information is null. An OData error whose
 * message contains "NotFound" is logged and swallowed rather than failing the command.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Infrastructure.OData;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Clients;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class PostDeviceInformationCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly LoggingContext _logContext;
        private readonly Device _device;
        private readonly IStockODataClient _client;

        #endregion Fields

        public PostDeviceInformationCommand(
            Device device,
            IStockODataClient client,
            LoggingContext logContext)
        {
            _logContext = logContext;
            _device = device;
            _client = client;
        }

        protected override void OnExecute()
        {
            if (_device?.DeviceInformation != null)
            {
                var deviceInformation = _device.DeviceInformation;
                // Wait rethrows any failure as an AggregateException wrapping the original
                // exception.
                PostDeviceInformationAsync(deviceInformation).Wait();
            }
        }

        private async Task PostDeviceInformationAsync(DeviceInformation deviceInformation)
        {
            try
            {
                await _client.PostDeviceInformationAsync(deviceInformation, Token);
            }
            catch (ODataException ex) when(ex.Message.Contains("NotFound"))
            {
                // The customer id is read from the current thread's principal, not passed into the
                // command.
                _logContext.Log.DeviceNotFoundOnAPDeviceInformationCannotBeUploaded(
                    Thread.CurrentPrincipal.GetCustomerId(), deviceInformation.Id);
            }
        }
    }
}
