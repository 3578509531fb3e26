/*
 * Read-write database settings: whether the database is managed, the login mode and credentials,
 * and the server and instance names.
 */
namespace Eldatix.CD.Manager.Configuration
{
    public interface ISqlResources
    {
        bool IsDbManaged { get; set; }

        bool IsIntegratedAuth { get; set; }

        string DbUsername { get; set; }

        string DbPassword { get; set; }

        string DbServerName { get; set; }

        string DbInstanceName { get; set; }
    }
}
