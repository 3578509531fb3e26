namespace Eldatix.CD.Manager.Gui
{
    /// <summary>
    /// Web server port and the account the platform service runs under.
    /// </summary>
    public interface IServerSettings
    {
        int ServerPort { get; set; }

        bool UseLocalAccount { get; set; }

        string Password { get; set; }

        string Username { get; set; }
    }
}
