namespace Eldatix.TorvaNia.Stock.Contracts.Validation.Import
{
    /// <summary>
    /// Maps the access-control users' ids, logins and "customer\login" names to each other for stock import and
    /// export (implemented by AccessControlUserIdStore).
    /// </summary>
    public interface IAccessControlUserIdStore
    {
        void FillIfRequired();

        string GetUserLogin(string userName);

        string GetUserName(string login);

        string GetUserNameParsed(string id);

        string GetUserId(string name);
    }
}
