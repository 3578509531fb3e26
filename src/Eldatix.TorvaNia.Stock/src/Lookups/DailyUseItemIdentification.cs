namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Item field shown in daily use. Stored by name; AllowedValues lists all names.
    /// </summary>
    public enum DailyUseItemIdentification
    {
        None = 0,
        ItemExternalId = 1,
        ItemName = 2,
        Description = 3,
        ItemType = 4,
        Manufacturer = 5,
        Vendor = 6,
        OwnCategory = 7,
        PackageQuantity = 8,
        CustomField1 = 9,
        CustomField2 = 10,
        CustomField3 = 11,
        ItemDescription = 12,
        VendorName = 13,
        UPCNO = 14,
        ManufacturerName = 15,
        ItemCategory = 16,
        IMA_DEF = 17,
        ExternalId = 18,
        EANNo = 19,
        BarCode = 20,
    }
}
