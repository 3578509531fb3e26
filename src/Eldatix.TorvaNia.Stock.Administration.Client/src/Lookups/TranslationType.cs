namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Kind of text an item translation holds; sent to the ItemTranslations set as its number.
    /// </summary>
    public enum TranslationType
    {
        Description,
    }
}
