namespace Eldatix.TorvaNia.Settings.Contracts.ImportExport
{
    /// <summary>
    /// Maps user logins to "customer\login" user names and back for settings import and export.
    /// </summary>
    public interface IAccessControlUserIdStore
    {
        void FillIfRequired();

        string GetUserLogin(string userName);

        string GetUserName(string login);
    }
}
