namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Item field shown in administration. Stored by name; AllowedValues lists all names.
    /// </summary>
    public enum AdministrationItemIdentification
    {
        None = 0,
        ItemExternalId = 1,
        ItemName = 2,
        ItemDescription = 3,
        ItemType = 4,
        Manufacturer = 5,
        Vendor = 6,
        OwnCategory = 7,
        PackageQuantity = 8,
        CustomField1 = 9,
        CustomField2 = 10,
        CustomField3 = 11,
        VendorPartNumber = 12,
        ManufacturerPartNumber = 13,
        Description = 14,
        Type = 15,
        Name = 16,
        ItemCategory = 17,
        ExternalId = 18,
    }
}
