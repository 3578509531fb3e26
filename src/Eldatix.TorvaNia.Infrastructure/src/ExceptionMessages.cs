namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Message keys of the exceptions the repositories throw; clients match them by name.
    /// </summary>
    public enum ExceptionMessages
    {
        ConcurrencyConflictMessage,
        ConcurrencyUpdateMessage,
        RetryFailedMessage,
        RetryLimitExceeded,
        StandardOperationFailedMessage,
        ConcurrencyExceptionMessage,
        RetryLimitExceededExceptionMessage
    }
}
