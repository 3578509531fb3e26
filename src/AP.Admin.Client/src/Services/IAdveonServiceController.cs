/*
 * Contract to stop and start the server and client; only stopping the client returns a result.
 */
namespace Eldatix.CD.Admin.Client.Services
{
    public interface IAdveonServiceController
    {
        void StopServer();
        void StartServer();
        bool StopClient();
        void StartClient();
    }
}
