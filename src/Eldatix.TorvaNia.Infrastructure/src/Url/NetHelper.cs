/*
 * Checks IPv4 address text with an optional port, splits it into address and port, and lists HTTP
 * URL reservations and SSL certificate bindings by running netsh.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Infrastructure.Url
{
    public static class NetHelper
    {
        public static bool IsIPAddressValid(string ipAddress)
        {
            // Four dot-separated groups of 1 to 3 digits with an optional colon and 1 to 5 digit
            // port; the octet range is left to IPAddress.TryParse below.
            const string pattern = @"^(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})(:\d{1,5}){0,1}$";

            // A null argument throws here.
            string ip = ipAddress.Trim();

            Regex re = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (!re.IsMatch(ip))
                return false;

            int? portNo = GetPortNo(ip);
            if (portNo.HasValue && (portNo < 1 || portNo > 65535))
            {
                return false;
            }

            IPAddress ipOut;
            return IPAddress.TryParse(GetIPAddress(ip), out ipOut);
        }
        
        public static string GetIPAddress(string ipAddress)
        {
            int index = ipAddress.IndexOf(':');
            return index != -1 ? ipAddress.Substring(0, index).Trim() : ipAddress.Trim();
        }

        public static int? GetPortNo(string ipAddress)
        {
            int index = ipAddress.IndexOf(':');
            // No colon or a trailing colon gives null; otherwise the text after the first colon is
            // parsed, and non-numeric text there makes int.Parse throw.
            return index != -1 && index != ipAddress.Length - 1
                ? (int?)int.Parse(ipAddress.Substring(index + 1))
                : null;
        }

        public static string GetUrlAcl()
        {
            return ListNetSh("urlacl");
        }

        public static string GetSslCert()
        {
            return ListNetSh("sslcert");
        }

        private static string ListNetSh(string command)
        {
            // Runs "netsh http show " plus the command with no window and stdout redirected so the
            // listing can be returned as text.
            var startInfo = new ProcessStartInfo("netsh") {
                Arguments = "http show " + command,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            
            var netshProcess = new Process { StartInfo = startInfo };

            if (netshProcess.Start())
            {
                // Output is read to the end before waiting, so netsh cannot block on a full output
                // pipe while this waits for it to exit.
                var output = netshProcess.StandardOutput.ReadToEnd();
                // If netsh has not exited within 10 seconds, or did not start, the same
                // InvalidOperationException is thrown.
                if (!netshProcess.WaitForExit(milliseconds: 10000))
                {
                    throw new InvalidOperationException(command + " cannot be listed.");
                }

                return output;
            }

            throw new InvalidOperationException(command + " cannot be listed.");
        }
    }
}
