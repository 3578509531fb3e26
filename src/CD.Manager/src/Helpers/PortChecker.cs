/*
 * Finds and checks free TCP ports for a server address. Both public methods start from the ports
 * that active TCP listeners on the machine report. They can optionally confirm a port by opening
 * an HttpListener on the server address with that port. That test is only attempted when the host
 * resolves to this machine; other hosts pass without it. GetAvailablePort can leave the test
 * listener running in _listener so the port stays held, and StopListening releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Helpers
{
    // This class contains methods that use IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners(), which is slow.
    [Export]
    public class PortChecker
    {
        /// <summary>
        /// The listener kept open by GetAvailablePort, or null when none is running.
        /// </summary>
        private HttpListener _listener;

        /// <summary>
        /// Scans upward from defaultPort to 65535 and returns the first port no listener uses. With
        /// tryToListen, each candidate must also accept an HttpListener, which is left running. For
        /// example, with default 8080 and ports 8080 and 8081 in use, it returns 8082 if listening
        /// on 8082 succeeds.
        /// </summary>
        public int GetAvailablePort(int defaultPort, string serverAddress, bool tryToListen)
        {
            if (defaultPort < 1 || defaultPort > 65535)
            {
                throw new ArgumentException($"{defaultPort} is not a valid port number");
            }

            var uri = GetUriSafe(serverAddress);
            if (uri == null)
            {
                throw new ArgumentException($"{serverAddress} is not a valid server address");
            }

            var occupiedPorts = GetOccupiedPorts().ToList();
            // The range holds 65535 - defaultPort + 1 ports; a default of 65535 yields only
            // [65535].
            var range = Enumerable.Range(defaultPort, 65535 - defaultPort + 1).ToList();
            // FirstOrDefault gives 0 when every port in the range is taken, which skips the loop
            // and reaches the throw.
            var port = range.Except(occupiedPorts).FirstOrDefault();

            while (port > 0)
            {
                if (tryToListen)
                {
                    if (TryToListenOnPort(port, uri, true))
                    {
                        return port;
                    }
                }
                else
                {
                    return port;
                }

                // A port that refused a listener joins the excluded set, so the next pass picks
                // the next free port.
                occupiedPorts.Add(port);

                port = range.Except(occupiedPorts).FirstOrDefault();
            }

            throw new PortException("No available port found");
        }

        /// <summary>
        /// A port counts as available when no active TCP listener uses it. With tryToListen, it
        /// must also accept a listener, which is closed right away. An address that can't be parsed
        /// skips the listen test and returns true.
        /// </summary>
        public bool IsPortAvailable(int port, string serverAddress, bool tryToListen)
        {
            var portListed = !GetOccupiedPorts().ToList().Contains(port);
            if (portListed && tryToListen)
            {
                var uri = GetUriSafe(serverAddress);
                if (uri == null)
                {
                    return true;
                }

                if (!TryToListenOnPort(port, uri, false))
                {
                    return false;
                }
            }

            return portListed;
        }

        /// <summary>
        /// Errors from Stop are swallowed, and the field is cleared either way, so calling this
        /// with nothing listening does nothing.
        /// </summary>
        public void StopListening()
        {
            try
            {
                _listener?.Stop();
            }
            catch
            {
                // ignore
            }

            _listener = null;
        }

        /// <summary>
        /// For a host that isn't local, returns true without opening anything, so remote addresses
        /// are reported as usable without a test.
        /// </summary>
        private bool StartListening(Uri uri, out string error)
        {
            error = null;

            if (!IsLocalhost(uri))
            {
                return true;
            }

            try
            {
                // The prefix keeps scheme, host and port but drops any path from the address.
                var prefix = $"{uri.Scheme}://{uri.Host}:{uri.Port}/";
                _listener = new HttpListener();
                _listener.Prefixes.Add(prefix);
                _listener.Start();

                return true;
            }
            catch (HttpListenerException ex)
            {
                // The failed listener is discarded before deciding whether to report the error or
                // rethrow it.
                StopListening();

                // Only this HResult is reported as a refusal through error; any other listener
                // error propagates to the caller.
                if (ex.HResult == -2147467259)
                {
                    error = ex.Message;
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// True for a loopback URI, or when any address the host resolves to is loopback or one of
        /// this machine's own addresses. DNS errors, or any other exception, count as not local.
        /// </summary>
        private static bool IsLocalhost(Uri uri)
        {
            try
            {
                if (uri.IsLoopback)
                {
                    return true;
                }

                var hostAddresses = Dns.GetHostAddresses(uri.Host);
                var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (var hostAddress in hostAddresses)
                {
                    if (IPAddress.IsLoopback(hostAddress))
                    {
                        return true;
                    }

                    if (localAddresses.Any(localAddress => hostAddress.Equals(localAddress)))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        private bool TryToListenOnPort(int port, Uri serverUri, bool keepListening)
        {
            var serverUriBuilder = new UriBuilder(serverUri) { Port = port };
            var uri = serverUriBuilder.Uri;
            if (StartListening(uri, out var error))
            {
                // IsPortAvailable passes false, so the probe listener is closed at once;
                // GetAvailablePort passes true.
                if (!keepListening)
                {
                    StopListening();
                }

                return true;
            }

            ManagerEventSource.Log.CannotListenOnPort(port, $"Cannot listen on {port} port - {error}.");
            return false;
        }

        private static Uri GetUriSafe(string serverAddress)
        {
            // Accepts relative references too; returns null only when the string can't be parsed
            // at all.
            return Uri.TryCreate(serverAddress, UriKind.RelativeOrAbsolute, out var uri) 
                ? uri 
                : null;
        }

        /// <summary>
        /// Returns each listening port once. The list is a snapshot, so a port can be taken between
        /// this call and a later bind.
        /// </summary>
        private static IEnumerable<int> GetOccupiedPorts()
        {
            return IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpListeners()
                .Select(x => x.Port)
                .Distinct();
        }
    }
}
