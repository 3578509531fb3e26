/*
 * Registers PickId, DeviceId and Quantity of the ReturnedQuantity entity for synchronization with
 * an EmptyValidationService. It also exposes a shared version constant that other configurations
 * reference.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class ReturnedQuantityEntityConfiguration : SynchronizationEntityConfiguration<ReturnedQuantity>
    {
        /// <summary>
        /// PickEntityConfiguration uses this threshold for CreatedIn, so a change here moves both.
        /// </summary>
        public static readonly Version FromVersion = new Version(1, 58, 0, 0);
        
        /// <inheritdoc />
        public ReturnedQuantityEntityConfiguration(IDataTransferStorage<ReturnedQuantity> service)
            : base(service, new EmptyValidationService<ReturnedQuantity>(), typeof(ReturnedQuantity).Name)
        {
            this.HasProperty(x => x.PickId);
            this.HasProperty(x => x.DeviceId);
            this.HasProperty(x => x.Quantity);
        }
    }
}
