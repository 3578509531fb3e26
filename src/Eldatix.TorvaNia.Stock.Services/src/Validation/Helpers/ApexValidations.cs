/*
 * Checks a storage device from the Apex family before it is added or updated by requiring a serial
 * number and looking that serial up through the devices API client. The client is created lazily,
 * so none is built for devices outside the family or without a serial. A device recorded as
 * MegaStore must be reported by the API with type MEGASTORE. Any exception during the lookup is
 * logged and returned as a missing device.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
    public sealed class ApexValidations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StorageDevice entity,
            Lazy<IDevicesApiClient> devicesApiClientLazy,
            Operation operation,
            StockEventSource log)
        {
            if (!StorageDeviceType.IsApexFamily(entity.Manufacturer))
                return Ok();

            if (String.IsNullOrWhiteSpace(entity.SerialNumber))
            {
                log.SerialNoIsMissingOnLocationControlledStorageDevice(entity);
                return Critical("SerialNoIsMissingOnLocationControlledStorageDevice");
            }

            try
            {
                // This blocks on the async call, so any failure arrives as an exception and is
                // handled by the catch below. Other family members pass whatever type the API
                // reports.
                var device = devicesApiClientLazy.Value.GetDeviceInfoAsync(entity.SerialNumber).Result;
                if (device.Type != "MEGASTORE" && entity.Manufacturer == "MegaStore")
                {
                    log.ApexDeviceTypeMismatch(operation.ToString(), entity.Manufacturer, device.Type);
                    return Critical("ApexDeviceTypeMismatch");
                }
            }
            catch
            {
                log.ApexDeviceWithSerialNoDoesNotExist(entity);
                return Critical("CresentDeviceWithSerialNoDoesNotExist");
            }

            return Ok();
        }
    }
}
