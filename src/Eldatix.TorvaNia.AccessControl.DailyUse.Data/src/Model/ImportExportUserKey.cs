namespace Eldatix.TorvaNia.AccessControl.ImportExport
{
    /// <summary>
    /// A user key as imported or exported; kept out of the EF model.
    /// </summary>
    public class ImportExportUserKey : UserKey
    {
        public string UserName { get; set; }
    }
}
