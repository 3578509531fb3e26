namespace Eldatix.CD.Storage
{
    /// <summary>
    /// Gives the storage accounts configured for a module by name.
    /// </summary>
    public interface ICDStorageManager
    {
        bool HasAccount(string name);

        /// <summary>
        /// Throws a CDStorageException (AccountNotFound) when no account has that name.
        /// </summary>
        ICDStorageAccount GetAccount(string name);
    }
}
