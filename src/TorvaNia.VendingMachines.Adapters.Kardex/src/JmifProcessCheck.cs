    /*
     * Probes whether a TCP endpoint accepts connections, for diagnostics only: the outcome is
     * logged or printed, and nothing is returned or thrown.
     */
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;
    using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

    namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    public class JmifProcessCheck
    {
        public static void ValidateConnection(string ipAddress, int portNo)
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    var result = tcpClient.BeginConnect(ipAddress, portNo, null, null);

                    // Waits at most 500 ms, so a slow or unreachable endpoint is logged as a
                    // failure instead of being waited on further.
                    var success = result.AsyncWaitHandle.WaitOne(500);

                    if (success)
                    {
                        tcpClient.EndConnect(result);
                        VendingMachinesEventSource.Log.Info($"IP connection {ipAddress}:{portNo} is ready");
                    }
                    else
                    {
                        VendingMachinesEventSource.Log.Failure($"Cannot connect to {ipAddress}:{portNo}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try, such as a refused connection raised by EndConnect,
                // goes to the console rather than the event log.
                Console.WriteLine($"Error when connecting to {ipAddress}:{portNo}, {ex}");
            }
        }
    }
}
