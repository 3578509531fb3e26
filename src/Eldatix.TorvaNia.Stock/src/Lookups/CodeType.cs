namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Type of a code (bar code, RFID) attached to an entity.
    /// </summary>
    public enum CodeType
    {
        Main = 0,
        Default = Main,
        BarCode = 1,
        Barcode = BarCode,
        RFID = 2,
        CodedItemBarCode = 3,
    }
}
