namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// The outcome of importing an item from the catalogue.
    /// </summary>
    public enum ItemsImportResult
    {
        Ok = 0,
        NotFound = 1,
        Error = 2,
        ServiceUnavailable = 3,
        UpdateDisallowed = 4,
        CannotFindOrCreateManufacturer = 5,
        ItemAlreadyExists = 6,
        InsufficientCredits = 7,
        ItemIdNotProvidedByCatalog = 8,
        NameNotProvidedByCatalog = 9,
        CustomFieldNotProvidedByCatalog = 10,
    }
}
