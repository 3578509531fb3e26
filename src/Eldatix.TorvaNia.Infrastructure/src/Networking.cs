/*
 * Returns the physical address of the first network interface reported as up, caching it in a
 * static field for later calls. A lock serializes access to the cache, and every outcome is logged
 * through InfrastructureEventSource. Any failure, including an exception, yields an empty string.
 * An empty result is not cached, so the next call tries again.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class Networking
    {
        static readonly object MacAddressLock = new object();
        /// <summary>
        /// Null or empty means no address has been obtained yet.
        /// </summary>
        static string MacAddress = null;

        public static string GetMacAddress()
        {
            try
            {
                lock (MacAddressLock)
                {
                    if (!string.IsNullOrEmpty(MacAddress))
                    {
                        return MacAddress;
                    }

                    // Takes the first interface, in enumeration order, whose status is Up. That
                    // can be a loopback or virtual adapter, because no other criterion is checked.
                    var activeInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up);
                    if (activeInterface != null)
                    {
                        // PhysicalAddress.ToString() gives uppercase hex digits with no
                        // separators, for example 001122334455.
                        var address = activeInterface.GetPhysicalAddress().ToString();
                        if (!string.IsNullOrEmpty(address))
                        {
                            InfrastructureEventSource.Log.MACAddressSuccesfullyLoaded(address);
                            return MacAddress = address;
                        }
                        else
                        {
                            InfrastructureEventSource.Log.GettingOfMACAddressFailed($"Network interface '{activeInterface.Name}' in state '{OperationalStatus.Up}' does not have valid physical address.");
                            return string.Empty;
                        }
                    }
                    InfrastructureEventSource.Log.GettingOfMACAddressFailed($"no network interface is in state '{OperationalStatus.Up}'.");
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                // The lock statement releases the lock when an exception leaves it, so this
                // handler runs without holding MacAddressLock.
                InfrastructureEventSource.Log.GettingOfMACAddressFailed(ex.ToString());
                return string.Empty;
            }
        }
    }
}
