namespace Eldatix.TorvaNia.Stock.Contracts.Validation.Import
{
    /// <summary>
    /// Maps the access-control user groups' ids and names to each other for stock import and export (implemented
    /// by AccessControlUserGroupIdStore).
    /// </summary>
    public interface IAccessControlUserGroupIdStore
    {
        void FillIfRequired();

        string GetUserGroupName(string id);

        string GetUserGroupId(string name);
    }
}
