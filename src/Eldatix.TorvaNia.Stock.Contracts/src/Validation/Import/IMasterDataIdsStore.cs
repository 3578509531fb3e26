namespace Eldatix.TorvaNia.Stock.Contracts.Validation.Import
{
    /// <summary>
    /// Maps the master data's vendor and manufacturer ids and names to each other for stock import and export
    /// (implemented by MasterDataIdsStore).
    /// </summary>
    public interface IMasterDataIdsStore
    {
        void FillIfRequired();

        bool IsVendorIdValid(string vendorId);

        bool IsManufacturerIdValid(string manufacturerId);

        string GetVendorId(string vendorName);

        string GetManufacturerId(string manufacturerName);

        string GetVendorName(string vendorId);

        string GetManufacturerName(string manufacturerId);

        string GetVendorCurrency(string vendorName);
    }
}
