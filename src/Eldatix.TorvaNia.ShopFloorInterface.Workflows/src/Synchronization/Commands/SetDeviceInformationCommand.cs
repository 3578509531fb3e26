/*
 * Fills a device's DeviceInformation record with facts about the machine this code runs on, as one
 * step of synchronization. OnExecute first reads the remote-control client ID. It then sets the
 * MAC address, operating-system text, on-premise hardware summary, proxy text and application
 * version. Each of these comes from a private helper that queries WMI or the registry and turns a
 * failure into a placeholder, null or a log entry instead of throwing. GetOs and
 * GetOsBuildFriendlyName share TryGetRegistryKeyValue for registry fallbacks. Last, the admin
 * portal version is compared with the last synchronized application version to decide whether
 * LatestLastSynchronizedOn is kept, set or cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.WinApi;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// Runs as a RetrySuccessorHandlerCommand. All inputs come from the constructor and are only
    /// read, except the device's DeviceInformation object, which is written to.
    /// </summary>
    internal class SetDeviceInformationCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// HKLM subkey read for ProductName, CurrentBuild, CSDVersion, ReleaseId and DisplayVersion
        /// when WMI or the build-number range gives no value.
        /// </summary>
        private const string c_RegistryOSCurrentVersionKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        /// <summary>
        /// Upper bound of builds treated as known. A build above it skips the dictionary-or-null
        /// result and always goes on to the DisplayVersion and ReleaseId lookups.
        /// </summary>
        private const int c_LatestWindowsBuildNumber = 19042; // Build number for Windows 10 20H2 version

#pragma warning disable S1075 // URIs should not be hardcoded
        /// <summary>
        /// Last-resort map from build number to the label shown in brackets after the OS caption.
        /// It is used when the registry value for that build's range is missing or empty; e.g.
        /// 18363 gives "1909".
        /// </summary>
        private static readonly Dictionary<int, string> s_OsBuildNumber2BuildFriendlyName =
            new Dictionary<int, string>
            {
                { 6002, "Service Pack 2" },
                { 6003, "Service Pack 2, Rollup KB4489887" },
                { 7601, "Service Pack 1" },
                { 10240, "1507" },
                { 10586, "1511" },
                { 14393, "1607" },
                { 15063, "1703" },
                { 16299, "1709" },
                { 17134, "1803" },
                { 17763, "1809" },
                { 18362, "1903" },
                { 18363, "1909" },
                { 19041, "2004" },
                { 19042, "20H2" },
            };
#pragma warning restore S1075 // URIs should not be hardcoded
        /// <summary>
        /// Read once per type. _currentVersion is parsed from it with Version.Parse, so a string
        /// that is not a valid version makes type initialization throw.
        /// </summary>
        private static readonly string _currentVersionString = ApplicationConfiguration.GetApplicationVersion();
        private static readonly Version _currentVersion = Version.Parse(_currentVersionString);

        /// <summary>
        /// _device supplies the DeviceInformation to fill and the CustomerId and Id used in log
        /// entries. _syncInfo and _adminPortalVersion drive the LatestLastSynchronizedOn decision.
        /// </summary>
        private readonly Stock.Device _device;
        private readonly LoggingContext _logContext;
        private readonly string _adminPortalVersion;
        private readonly LastSynchronizedInfo _syncInfo;

        public SetDeviceInformationCommand(Stock.Device device, string adminPortalVersion, LastSynchronizedInfo syncInfo, LoggingContext logContext)
        {
            _device = device;
            _logContext = logContext;
            _adminPortalVersion = adminPortalVersion;
            _syncInfo = syncInfo;
        }

        protected override void OnExecute()
        {
            // When the device or its DeviceInformation is null, nothing is read or written.
            if (_device?.DeviceInformation != null)
            {
                var info = _device.DeviceInformation;

                // The ID is formatted and the status stored separately, so a failed lookup still
                // records Error status alongside a null ID.
                var tvInfo = GetTeamViewerInfo();

                info.MacAddress = Networking.GetMacAddress();
                // Example: "Microsoft Windows 10 Professional (1909)" on a 64-bit OS becomes
                // "Microsoft Windows 10 Professional (1909) (64-bit)", then is capped at 100
                // characters.
                info.OperatingSystem =
                    LimitStringLength(GetOs() + " (" + (Environment.Is64BitOperatingSystem ? "64" : "32") + "-bit)", 100);
                // Hardware is only queried on-premise; otherwise the field is set to null. Each
                // helper returns "n/a" on its own failure, so one failed query does not hide the
                // others.
                info.HardwareInfo = ConnectivitySettings.Instance.IsOnPremise ? LimitStringLength(
                    "CPU: " + GetProcessorInfo() + "; RAM: " + GetMemoryInfo() + "; HDD: " +
                    GetDiskInfo(), 400) : null;
                // GetProxy already caps its text at 50 characters, but LimitStringLength cuts at
                // 50 or more. A proxy string of exactly 50 characters is therefore shortened again
                // to 47 characters plus "...".
                info.Proxy = LimitStringLength(GetProxy(), 50);
                info.RemoteControlInformation = TeamviewerIdFormatter.GetFormatted(tvInfo.ID);
                info.RemoteControlInformationStatus = tvInfo.Status;
                info.ApplicationVersion = _currentVersionString;

                // TryParse leaves the variable null on unparsable input. Version's < operator
                // ranks null below any version, so a missing sync version with a valid portal
                // version enters the first branch. A missing portal version always goes to the
                // else branch.
                Version.TryParse(_adminPortalVersion, out Version adminPortalVersion);
                Version.TryParse(_syncInfo.ApplicationVersion, out Version syncAppVersion);

                if (syncAppVersion < adminPortalVersion)
                {
                    // The last sync time is captured only the first time a lagging sync version is
                    // seen; later runs keep the earlier value.
                    if (!info.LatestLastSynchronizedOn.HasValue)
                    {
                        info.LatestLastSynchronizedOn = _syncInfo.LastSynchronizedOn;
                    }

                    // When the extension comparison returns 0 for the running version against the
                    // portal version, the stored time is cleared, even if it was just set above.
                    if (_currentVersion.CompareSynchronizationVersionTo(adminPortalVersion) == 0)
                    {
                        info.LatestLastSynchronizedOn = default;
                    }
                }
                else
                {
                    // Reached when the sync version is equal to or newer than the portal version,
                    // or the portal version is unknown; no pending timestamp is kept.
                    info.LatestLastSynchronizedOn = default;
                }
            }
        }

        /// <summary>
        /// Returns null for null. A value of limit characters or more is cut to limit-3 characters
        /// plus "...", so the result never exceeds limit; e.g. limit 100 and a 120-character string
        /// gives 97 characters plus "...".
        /// </summary>
        private static string LimitStringLength(string value, int limit)
        {
            if (value == null)
            {
                return null;
            }

            return value.Length >= limit ? value.Substring(0, limit - 3) + "..." : value;
        }

        /// <summary>
        /// Builds "user @ host:port" from ConnectivitySettings, leaving out the user and port parts
        /// when empty. Returns null when no host is set or on any exception. Text above 50
        /// characters keeps its first 47 and gets "..." appended.
        /// </summary>
        private string GetProxy()
        {
            try
            {
                if (String.IsNullOrEmpty(ConnectivitySettings.Instance.ProxyHost))
                {
                    return null;
                }

                var builder = new StringBuilder();

                if (!String.IsNullOrEmpty(ConnectivitySettings.Instance.ProxyUserName))
                {
                    builder.Append(ConnectivitySettings.Instance.ProxyUserName + " @ ");
                }

                builder.Append(ConnectivitySettings.Instance.ProxyHost);

                if (!String.IsNullOrEmpty(ConnectivitySettings.Instance.ProxyPort))
                {
                    builder.Append(":" + ConnectivitySettings.Instance.ProxyPort);
                }

#pragma warning disable S109
                if (builder.Length > 50)
                {
                    return builder.ToString()
                                  .Substring(0, 47) + "...";
                }

                return builder.ToString();
#pragma warning restore S109
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Joins the Name of each Win32_Processor instance with " + ". No instances give an empty
        /// string; any exception is logged and yields "n/a".
        /// </summary>
        private string GetProcessorInfo()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    var processors = new List<String>();

                    foreach (var item in searcher.Get())
                    {
                        processors.Add($"{item["Name"]}");
                    }

                    return string.Join(" + ", processors);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.GettingOfHardwareInfoFailed(_device.CustomerId ?? default,
                                                            _device.Id,
                                                            ex.ToString());
                return "n/a";
            }
        }

        /// <summary>
        /// Sums the Capacity in bytes of every memory module and converts the total to GB. Free
        /// memory comes from FreePhysicalMemory, which WMI reports in kilobytes, hence the division
        /// by 1024² rather than 1024³. Example: two 8589934592-byte modules give a total of "16
        /// GB"; no modules give 0.
        /// </summary>
        private string GetMemoryInfo()
        {
            try
            {
                using (var physical_searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory"))
                {
                    var memChips = new List<double>();

                    foreach (var item in physical_searcher.Get())
                    {
                        var mem = Double.Parse(item["Capacity"].ToString()) / (1024.0 * 1024.0 * 1024.0);
                        memChips.Add(mem);
                    }

                    using (var os_searcher =
                        new ManagementObjectSearcher("select FreePhysicalMemory from Win32_OperatingSystem"))
                    {
                        // If no Win32_OperatingSystem instance comes back, os is null and the next
                        // line throws, which the catch turns into "n/a".
                        var os = os_searcher.Get()
                                            .OfType<ManagementObject>()
                                            .FirstOrDefault();

                        var availableMem = Double.Parse(os["FreePhysicalMemory"]
                                                           .ToString()) / (1024.0 * 1024.0);
                        return $"{Math.Round(memChips.DefaultIfEmpty()
                                                     .Sum(), 1, MidpointRounding.AwayFromZero)} GB ({Math.Round(availableMem, 1, MidpointRounding.AwayFromZero)} GB)";
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.GettingOfHardwareInfoFailed(_device.CustomerId ?? default,
                                                            _device.Id,
                                                            ex.ToString());
                return "n/a";
            }
        }

        /// <summary>
        /// Reports size and free space for each logical disk with DriveType 3, both converted from
        /// bytes to GB, rounded to one decimal and joined by " + ". Example: a Size of 500107862016
        /// gives 465.8 GB. A parse failure on any one disk makes the whole result "n/a".
        /// </summary>
        private string GetDiskInfo()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_LogicalDisk"))
                {
                    var disks = new List<string>();

                    foreach (var item in searcher.Get())
                    {
                        var driveType = Int32.Parse(item["DriveType"]
                                              .ToString());

                        // drivetype 3 is local disk
                        if (driveType == 3)
                        {
                            var space = Double.Parse(item["Size"]
                                                     .ToString()) / (1024.0 * 1024.0 * 1024.0);
                            var freeSpace = Double.Parse(item["FreeSpace"]
                                                           .ToString()) / (1024.0 * 1024.0 * 1024.0);
                            disks.Add($"{Math.Round(space, 1, MidpointRounding.AwayFromZero)} GB ({Math.Round(freeSpace, 1, MidpointRounding.AwayFromZero)} GB)");
                        }
                    }

                    return string.Join(" + ", disks);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.GettingOfHardwareInfoFailed(_device.CustomerId ?? default,
                                                            _device.Id,
                                                            ex.ToString());
                return "n/a";
            }
        }

        /// <summary>
        /// Takes caption and build number from the first Win32_OperatingSystem instance, then fills
        /// whichever is still null from the registry values ProductName and CurrentBuild. The
        /// caption defaults to "Unknown". A build label is appended in brackets only when a caption
        /// and a non-blank build number both exist and GetOsBuildFriendlyName returns non-blank
        /// text.
        /// </summary>
        private string GetOs()
        {
            string caption = null;
            string buildNumber = null;
            try
            {
                var osKeys = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get()
                                                                                                .OfType<ManagementObject>();
                caption = osKeys.Select(x => x.GetPropertyValue("Caption"))
                                .FirstOrDefault()
                                ?.ToString(); // Possible content: "Microsoft Windows 10 Professional"
                buildNumber = osKeys.Select(x => x.GetPropertyValue("BuildNumber"))
                                    .FirstOrDefault()
                                    ?.ToString(); // Possible content: "18363"

                // Example of expected output is "Microsoft Windows 10 Professional (1909)" or "Microsoft Windows 7 Professional (Service Pack 1)"
            }
            catch (Exception exception)
            {
                _logContext.Log.GettingOfOperatingSystemFailed(_device.CustomerId ?? default,
                                                               _device.Id,
                                                               exception.ToString());
            }

            if (caption == null)
            {
                // A registry error here is logged and leaves caption null, which yields "Unknown".
                caption = TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                 c_RegistryOSCurrentVersionKey,
                                                 "ProductName",
                                                 exception =>
                                                 {
                                                     _logContext.Log.GettingOfOperatingSystemFailed(
                                                         _device.CustomerId ?? default,
                                                         _device.Id,
                                                         exception.ToString());
                                                     return null;
                                                 });
            }

            if (buildNumber == null)
            {
                // No fallback is passed, so a registry error is swallowed and buildNumber stays
                // null with no log entry.
                buildNumber = TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                     c_RegistryOSCurrentVersionKey,
                                                     "CurrentBuild");
            }

            var operatingSystem = caption ?? "Unknown";

            if (!String.IsNullOrWhiteSpace(buildNumber) && caption != null) // Do not place buildNumber in brackets for cases when we couldn't get product name
            {
                var buildFriendlyName = GetOsBuildFriendlyName(buildNumber);
                if (!String.IsNullOrWhiteSpace(buildFriendlyName))
                {
                    operatingSystem += " (" + buildFriendlyName + ")";
                }
            }

            return operatingSystem;
        }

        /// <summary>
        /// Picks the bracketed label by build range, preferring the registry value for that range
        /// and falling back to the dictionary. Traces: 7601 reads CSDVersion, else "Service Pack
        /// 1"; 18363 reads ReleaseId, else "1909"; 19042 reads DisplayVersion, else "20H2". A build
        /// within the known bound that is not in the dictionary, such as 9200, returns null, so no
        /// brackets are added.
        /// </summary>
        private string GetOsBuildFriendlyName(string buildNumber)
        {
            if (Int32.TryParse(buildNumber,
                               out var intBuildNumber))
            {
                // Build numbers of Windows 7 SP1 versions do not have a well supported format in the registry.
                if (intBuildNumber >= 6002 && intBuildNumber <= 7601)
                {
                    var servicePack = TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                             c_RegistryOSCurrentVersionKey,
                                                             "CSDVersion"); // Possible content: "Service Pack 1" or null
                    if (!String.IsNullOrEmpty(servicePack))
                    {
                        return servicePack;
                    }
                }

                // Build numbers of Windows 10 versions have a well supported format in the registry so that we can map them directly.
                if (intBuildNumber >= 10240 && intBuildNumber <= 19041)
                {
                    var buildFriendlyName = TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                                   c_RegistryOSCurrentVersionKey,
                                                                   "ReleaseId"); // Possible content: "1903" or null
                    if (!String.IsNullOrEmpty(buildFriendlyName))
                    {
                        return buildFriendlyName;
                    }
                }

#pragma warning disable S109

                //https://docs.microsoft.com/en-us/windows/release-health/windows11-release-information
                //https://docs.microsoft.com/en-us/azure/virtual-desktop/windows-10-multisession-faq#which-version-of-windows-10-enterprise-multi-session-is-in-preview
                if (intBuildNumber > 19041 && intBuildNumber <= c_LatestWindowsBuildNumber)
                {
                    var buildFriendlyName = TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                                   c_RegistryOSCurrentVersionKey,
                                                                   "DisplayVersion");

                    if (!String.IsNullOrEmpty(buildFriendlyName))
                    {
                        return buildFriendlyName;
                    }
                }
#pragma warning restore S109

                // Fallback: The registry lacks one or more keys
                if (s_OsBuildNumber2BuildFriendlyName.ContainsKey(intBuildNumber))
                {
                    return s_OsBuildNumber2BuildFriendlyName[intBuildNumber];
                }

                // Newest build unknown => let's distinguish from unsupported versions
                if (intBuildNumber <= c_LatestWindowsBuildNumber)
                {
                    return null;
                }
            }

            // Reached for non-numeric build text and for builds above c_LatestWindowsBuildNumber.
            // DisplayVersion is tried first, then ReleaseId. "Unknown build" is returned only when
            // reading ReleaseId throws; a read that does not throw returns the helper's result
            // unchanged.
            var unkownOsBuildFriendlyName =
                TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                       c_RegistryOSCurrentVersionKey,
                                       "DisplayVersion"); // Possible Content: If determined by step above: "21H2", else "Unknown build"
            if (!String.IsNullOrEmpty(unkownOsBuildFriendlyName))
            {
                return unkownOsBuildFriendlyName;
            }

            return TryGetRegistryKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                          c_RegistryOSCurrentVersionKey,
                                          "ReleaseId",
                                          _ => "Unknown build");
        }

        /// <summary>
        /// Returns RegistryHelper.GetKeyValue's result as is. On an exception it returns the
        /// fallback's result when one is given, otherwise null. Callers pass a fallback to log the
        /// failure or to supply default text.
        /// </summary>
        private string TryGetRegistryKeyValue(Microsoft.Win32.RegistryKey key,
                                              string subKey,
                                              string valueName,
                                              Func<Exception, string> fallback = null)
        {
            try
            {
                return RegistryHelper.GetKeyValue(key, subKey, valueName);
            }
            catch (Exception exception)
            {
                if (fallback != null)
                {
                    return fallback(exception);
                }
            }

            return null;
        }

        /// <summary>
        /// Looks for ClientID under four HKLM subkeys in a fixed order, moving on only while the
        /// result is null; the first non-null value becomes ID. A blank or missing ID means
        /// NotInstalled, a non-blank one OK. Any exception sets Error and is logged, and ID stays
        /// null because it is assigned only after all lookups.
        /// </summary>
        private TeamViewerInfo GetTeamViewerInfo()
        {
            var info = new TeamViewerInfo { ID = null, Status = RemoteControlInformationStatus.NotInstalled };

            try
            {
                var teamId = RegistryHelper.GetKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                        "SOFTWARE\\TeamViewer",
                                                        "ClientID");

                if (teamId == null)
                {
                    teamId = RegistryHelper.GetKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                        "SOFTWARE\\WOW6432Node\\TeamViewer",
                                                        "ClientID");
                }

                if (teamId == null)
                {
                    teamId = RegistryHelper.GetKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                        "SOFTWARE\\TeamViewer\\Version%",
                                                        "ClientID");
                }

                if (teamId == null)
                {
                    teamId = RegistryHelper.GetKeyValue(Microsoft.Win32.Registry.LocalMachine,
                                                        "SOFTWARE\\WOW6432Node\\TeamViewer\\Version%",
                                                        "ClientID");
                }

                info.ID = teamId;
                info.Status = String.IsNullOrWhiteSpace(teamId) ? RemoteControlInformationStatus.NotInstalled : RemoteControlInformationStatus.OK;
            }
            catch (Exception ex)
            {
                info.Status = RemoteControlInformationStatus.Error;
                _logContext.LogFailureEvent(ex);
            }

            return info;
        }

        /// <summary>
        /// Pairs the client ID with its lookup status for OnExecute.
        /// </summary>
        private class TeamViewerInfo
        {
            public string ID { get; set; }
            public RemoteControlInformationStatus Status { get; set; }
        }
    }
}
