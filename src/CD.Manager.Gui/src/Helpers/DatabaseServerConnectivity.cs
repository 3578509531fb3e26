namespace Eldatix.CD.Manager.Gui.Helpers
{
    /// <summary>
    /// Result of a database server check. OK is the same value as Accessible.
    /// </summary>
    public enum DatabaseServerConnectivity
    {
        Accessible,
        OK = Accessible,
        LoginFailed,
        IncorrectDatabaseName,
        Inaccessible,
    }
}
