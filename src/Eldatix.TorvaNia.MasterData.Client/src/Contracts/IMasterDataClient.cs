using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.MasterData.Client.Proxies;

namespace Eldatix.TorvaNia.MasterData.Client
{
    public interface IMasterDataClient
    {
        Task<ManufacturerProxy> GetManufacturerAsync(string manufacturerId);

        Task<ManufacturerProxy> GetManufacturerByBusinessIdAsync(string manufacturerId);

        Task<CurrencyProxy> GetCurrencyByNameAsync(string name);

        Task<IEnumerable<CurrencyProxy>> GetCurrenciesAsync();

        Task<IEnumerable<CurrencyProxy>> GetAllCurrenciesAsync();

        Task<VendorProxy> GetVendorAsync(string vendorId, bool? isInternal);

        Task<VendorProxy> GetVendorByBusinessIdAsync(string vendorId, bool? isInternal);

        Task<IEnumerable<string>> GetVendorIntegrationDescription(SendOptions sendOptions, string vendorId);

        Task<IEnumerable<VendorProxy>> GetVendorsAsync();

        Task<bool> GetVendorIsOverstockAllowedAsync(string vendorId);

        Task<ConsignmentInvoicesConfigurationProxy> GetConsignmentInvoicesConfigurationAsync(string vendorId);

        Task<IEnumerable<VendorIntegrationProxy>> GetVendorsIntegrationAsync();

        Task<IEnumerable<ManufacturerProxy>> GetManufacturersAsync();

        Task<AddressInformationProxy> GetVendorPrimaryAddressInformationAsync(string vendorId);

        Task<string> GetVendorOrderIdPrefixAsync(string vendorId);

        Task<CurrencyProxy> GetVendorCurrencyAsync(string vendorId);

        Task<IReadOnlyDictionary<string, CurrencyProxy>> GetVendorCurrenciesAsync();

        Task<ManufacturerProxy> CreateManufacturerAsync(ManufacturerProxy manufacturer);

        Task<VendorProxy> CreateVendorAsync(VendorProxy vendor);

        Task<string> AddVendorAddressAsync(AddressInformationProxy addressInformation);

        Task<string> AddVendorContactPersonAsync(ContactPersonProxy contactPerson);

        Task<IEnumerable<OrderingVendorProxy>> GetAllOrderingVendorsAsync();

        Task<IEnumerable<VendorMinMaxValueProxy>> GetVendorsMinMaxValuesAsync(IEnumerable<string> vendorIds);

        Task<bool> IsTemplateAssignedAsync(string templateId);

        Task<IReadOnlyDictionary<string, string>> GetVendorIds();

        Task<IEnumerable<Manufacturer>> GetAllManufacturersAsync();

        Task<IReadOnlyCollection<VendorLeadTimesProxy>> GetVendorLeadTimeInHoursAsync(string vendorId);

        Task<ReportingVendorProxy> GetReportingVendorAsync(string vendorId, bool? isInternal);

        Task<IReadOnlyCollection<ReportingVendorProxy>> GetReportingVendorsAsync();

        Task SendNewSuggestedOrderNotificationAsync(NotificationProxy notification);

        Task SendOrderSentNotificationAsync(NotificationProxy notification);

        Task SendOrderCancelledNotificationAsync(NotificationProxy notification);

        Task SendLateOrderNotificationAsync(NotificationProxy notification);

        Task SendScrappedServiceItemNotificationAsync(NotificationProxy notification);

        Task SendNoOrderGeneratedNotificationAsync(NotificationProxy notification);

        Task SendOrderSendFailedNotificationAsync(NotificationProxy notification);

        Task CreateDefaultManufacturersAsync(IEnumerable<string> manufacturers);

        Task UpdateVendorLastPeriodCreatedAsync(string vendorId);
    }

    public interface IMasterDataClientFactory
    {
        IMasterDataClient Create();
    }
}
