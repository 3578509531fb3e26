namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Message keys of the stock validation results (each key is its own name).
    /// </summary>
    public static class ValidationErrorCode
    {
        public const string CASetNotExist = nameof(CASetNotExist);
        public const string CannotDeleteStockOrderOpened = nameof(CannotDeleteStockOrderOpened);
        public const string CannotDeleteStockWithExistingServiceList = nameof(CannotDeleteStockWithExistingServiceList);
        public const string CannotDeleteStockWithExistingTransferList = nameof(CannotDeleteStockWithExistingTransferList);
        public const string CannotUpdateStockWithExistingTransferList = nameof(CannotUpdateStockWithExistingTransferList);
        public const string CentralIdSpecifiedForNonSatelliteStock = nameof(CentralIdSpecifiedForNonSatelliteStock);
        public const string CustomFieldNotFound = nameof(CustomFieldNotFound);
        public const string CustomFieldValueInvalidForBooleanType = nameof(CustomFieldValueInvalidForBooleanType);
        public const string CustomFieldValueInvalidForDateType = nameof(CustomFieldValueInvalidForDateType);
        public const string CustomFieldValueInvalidForListType = nameof(CustomFieldValueInvalidForListType);
        public const string CustomFieldValueIsMandatory = nameof(CustomFieldValueIsMandatory);
        public const string CustomFieldValueLengthExceeded = nameof(CustomFieldValueLengthExceeded);
        public const string HasAssignedEntities = nameof(HasAssignedEntities);
        public const string HasNonUniqueName = nameof(HasNonUniqueName);
        public const string RegionCodeTooLong = nameof(RegionCodeTooLong);
        public const string SatelliteStockHasCentralAsItself = nameof(SatelliteStockHasCentralAsItself);
        public const string SatelliteStockWithoutCentralStock = nameof(SatelliteStockWithoutCentralStock);
        public const string StockOfNonCentralTypeSpecifiedAsCentral = nameof(StockOfNonCentralTypeSpecifiedAsCentral);
        public const string UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected = nameof(UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected);
    }
}
