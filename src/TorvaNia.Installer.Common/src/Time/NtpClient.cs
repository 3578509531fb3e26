/*
 * Asks an NTP server for the current time over UDP and returns it as local time. The host-name
 * overload resolves the server and passes an endpoint to the second overload. That overload sends
 * a 48-byte client request, reads the server's transmit timestamp from the reply and converts it
 * to a DateTime counted from 1900. A host with no IPv4 address raises ArgumentException, and a
 * missing reply raises SocketException.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace TorvaNia.Installer.Common.Time
{
    // https://stackoverflow.com/questions/1193955/how-to-query-an-ntp-server-using-c
    public class NtpClient
    {
        /// <summary>
        /// Only the first resolved IPv4 address is queried, on the standard NTP port 123.
        /// </summary>
        public static DateTime GetNetworkTime(string ntpServer)
        {
            var ipAddresses = Dns.GetHostEntry(ntpServer).AddressList;
            var ipv4Address = ipAddresses?.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            if (ipv4Address == null)
            {
                throw new ArgumentException($"Could not resolve ip address from '{ntpServer}'.", nameof(ntpServer));
            }

            return GetNetworkTime(new IPEndPoint(ipv4Address, 123));
        }

        public static DateTime GetNetworkTime(IPEndPoint ep)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(ep);                
                // Without a reply Receive throws a SocketException after 3 s instead of waiting forever.
                socket.ReceiveTimeout = 3000;
                var ntpData = new byte[48]; // RFC 2030
                ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
                for (var i = 1; i < 48; i++)
                {
                    ntpData[i] = 0;
                }

                socket.Send(ntpData);
                socket.Receive(ntpData);
                // Bytes 40 to 47 of the reply hold the transmit timestamp: four big-endian bytes
                // of whole seconds since 1900, then four of binary fraction.
                var offset = 40;

                ulong intPart = 0;
                ulong fractPart = 0;
                
                for (var i = 0; i <= 3; i++)
                {
                    intPart = 256 * intPart + ntpData[offset + i];
                }

                for (var i = 4; i <= 7; i++)
                {
                    fractPart = 256 * fractPart + ntpData[offset + i];
                }

                // The fraction counts units of 1/2^32 second, so 0x80000000 adds 500 ms; integer
                // division truncates to whole milliseconds.
                var milliseconds = intPart * 1000 + fractPart * 1000 / 0x100000000L;
                socket.Close();

                var timeSpan = TimeSpan.FromTicks((long)milliseconds * TimeSpan.TicksPerMillisecond);

                var networkDateTime = new DateTime(1900, 1, 1);
                networkDateTime += timeSpan;

                // The UTC offset is taken for the network instant itself, so the daylight saving
                // rule in force at that instant is applied.
                var offsetFromGmt = TimeZone.CurrentTimeZone.GetUtcOffset(networkDateTime);
                var localTimeWithUtcOffset = networkDateTime + offsetFromGmt;

                return localTimeWithUtcOffset;
            }
        }
    }
}
