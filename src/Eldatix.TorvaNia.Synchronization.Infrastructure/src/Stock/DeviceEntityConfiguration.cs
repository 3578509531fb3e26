using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using System.Linq.Expressions;


namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// Only the constructor is declared here, and the property list it builds is the whole content
    /// of this configuration.
    /// </summary>
    public class DeviceEntityConfiguration : SynchronizationEntityConfiguration<Device>
    {
        /// <summary>
        /// typeof(Device).Name evaluates to the plain class name "Device" with no namespace, so
        /// renaming the class changes the name handed to the base.
        /// </summary>
        public DeviceEntityConfiguration(IDataTransferStorage<Device> service, IEntityValidationService<Device> validator)
            : base(service, validator, typeof(Device).Name)
        {
            // The cast gives the lambda an expression-tree type rather than a delegate, so
            // HasProperty receives a member path it can inspect. The object return type boxes
            // value-type members, which wraps the member access in a Convert node inside the tree.
            HasProperty((Expression<Func<Device, object>>)((device) => device.StockId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.StockInternalId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.ContactPerson));
            HasProperty((Expression<Func<Device, object>>)((device) => device.Description));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceAdministrator));
#pragma warning disable 612
            HasProperty((Expression<Func<Device, object>>)((device) => device.Name));
#pragma warning restore 612
            HasProperty((Expression<Func<Device, object>>)((device) => device.PhysicalLocation));
            HasProperty((Expression<Func<Device, object>>)((device) => device.IsCloud));
            HasProperty((Expression<Func<Device, object>>)((device) => device.CostAllocationSetId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.CostAllocationSetInternalId));
#pragma warning disable 612
            HasProperty((Expression<Func<Device, object>>)((device) => device.OverrideStockCostAllocationSet));
#pragma warning restore 612

            // DeviceSettings
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.CreatedBy));
            // Nested paths such as device.DeviceSettings.CreatedOn are only built as expression
            // trees here, not executed, so a Device whose DeviceSettings is null does not throw
            // while this constructor runs.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.CreatedOn));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.CustomerId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.InternalId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.LastModified));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ModifiedBy));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.Version));
            // DeviceSettings.Id and DeviceSettings.DeviceId carry AddedFromVersion, whereas
            // DeviceInformation.Id and DeviceInformation.DeviceId further down are registered
            // without it, so the two nested objects are not tagged alike.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.Id))
                .AddedFromVersion(new Version(1, 44, 0, 2307));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.IsDeleted));
            // This is a separate Version instance with the same value as the one for Id;
            // System.Version compares by value, so the two are equal.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.DeviceId))
                .AddedFromVersion(new Version(1, 44, 0, 2307));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.SynchronizationPeriodInMilliseconds));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShouldAutoUpdate));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.AutoUpdateAtHours));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.AutoUpdateAtMinutes));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.CanUseMouse));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.CanUseKeyboard));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.AuthenticationType));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.IsUserNameHidden));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.IsEmptyPasswordAllowed));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShouldAutoLogout));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.TimeForLogout));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.Language));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.PickingFlow));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.AreLoanItemsShown));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ArePricesShown));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ArePicturesShown));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.IsNewsFeedShown));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.IsQuantityChangeAllowed));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShouldQuantityBeVerified));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.PickQuantityType));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.DefaultPickQuantity));
#pragma warning disable 612
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.RestockSortType));
#pragma warning restore 612
            // System.Version compares major, minor, build and revision in that order, and revision
            // only counts when the first three parts tie. So 1.43.0.1908 sorts below 1.43.0.4512
            // and 1.43.0.5000 on the next lines, and all three sort below the 1.44.0.2307 used for
            // Id.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShowOccupiedLocationsDuringAssign))
                .AddedFromVersion(new Version(1, 43, 0, 1908));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.DefaultItemView))
                .AddedFromVersion(new Version(1, 43, 0, 4512));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShowPriceAs))
                .AddedFromVersion(new Version(1, 43, 0, 5000));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.ShouldShowCategoryFilter))
                .AddedFromVersion(new Version(1, 48, 0, 1409));
            // Version(1, 55, 0, 0) sets the revision to 0. The three-part Version(1, 55, 0) would
            // have revision -1 and compare lower, so the explicit fourth part matters.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.SynchronizationType))
                .AddedFromVersion(new Version(1, 55, 0, 0));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceSettings.AllowReturnForOtherDevices))
                .AddedFromVersion(new Version(1, 58, 0, 2513));

            // DeviceInformation
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.CreatedBy));
            // This block, starting with CreatedBy just above, opens with the same ten member names
            // as DeviceSettings. They are registered as separate paths because the lambdas start
            // from a different nested object.
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.CreatedOn));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.CustomerId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.InternalId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.LastModified));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.ModifiedBy));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.Version));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.Id));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.IsDeleted));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.DeviceId));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.Status));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.OperatingSystem));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.Proxy));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.MacAddress));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.ApplicationVersion));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.LastSynchronizedOn));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.RemoteControlInformation));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.RemoteControlInformationStatus));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.IsSynchronizationInProgress));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.ApChangesLastSynchronizedOn))
                .AddedFromVersion(new Version(1, 55, 0, 0));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.SfiChangesLastSynchronizedOn))
                .AddedFromVersion(new Version(1, 55, 0, 0));
            HasProperty((Expression<Func<Device, object>>)((device) => device.DeviceInformation.HardwareInfo))
                .AddedFromVersion(new Version(1, 56, 0, 0));

        }
    }
}
