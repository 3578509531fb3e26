namespace Eldatix.TorvaNia.Infrastructure
{
    public interface ICustomerDeletable
    {
        /// <summary>
        /// Deletes all items of the current customer except those whose ids are given; returns the
        /// number of deleted items.
        /// </summary>
        int DeleteAll(string[] idsExcludeFilter = null);
    }
}
