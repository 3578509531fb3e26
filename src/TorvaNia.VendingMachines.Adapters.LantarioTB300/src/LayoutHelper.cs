/*
 * Reads the machine layout over the TCP connection and turns it into position and shelf lists.
 * Every public query goes through RetrieveLayout, which sends a LAYOUT command and picks the
 * layout for the requested serial. Each call therefore costs one round trip and may throw if the
 * reply or the serial is missing. GetLocations flattens the cabinets into Location objects and can
 * append placeholders for shelves with no positions, while the shelf queries use cabinet names as
 * shelf names.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    class LayoutHelper
    {
        private TCPAgent _tcp;
        private CommandBuilder _commandBuilder;

        public LayoutHelper(TCPAgent tcp, CommandBuilder commandBuilder)
        {
            _tcp = tcp;
            _commandBuilder = commandBuilder;
        }

        /// <summary>
        /// The file sits next to the configured location config, so a config path of C:\cfg\loc.xml
        /// gives C:\cfg\ssbox.csv.
        /// </summary>
        public string GetSettingsFilePath()
        {
            var dir = Path.GetDirectoryName(LantarioTB300Settings.Instance.LocationConfigPath);
            return Path.Combine(dir, "ssbox.csv");
        }

        /// <summary>
        /// Deletes ssbox.csv first, then builds the list from a fresh layout. The positions of all
        /// cabinets are flattened, those with a status of exactly Invalid are dropped, and the rest
        /// are sorted by name.
        /// </summary>
        public List<Location> GetLocations(long serialNo, bool addEmptyShelves)
        {
            var settingsFile = GetSettingsFilePath();
            if (File.Exists(settingsFile))
            {
                File.Delete(settingsFile);
            }

            var retrievedLayout = RetrieveLayout(serialNo);

            // The status is compared for equality, so a status with Invalid combined with other
            // bits is not equal to Invalid and stays in the list.
            var result = retrievedLayout.Cabinets
                .SelectMany(x => x)
                .Where(x => x.Status != (int)LayoutPositionStatus.Invalid)
                .OrderBy(x => x.Name)
                .Select(x => new Location
                {
                    Name = x.Name,
                    PositionCode = x.Code,
                    AxisX = x.Dimensions.AxisX,
                    AxisY = x.Dimensions.AxisY,
                    PositionWidth = x.Dimensions.Width,
                    PositionDepth = x.Dimensions.Depth,
                })
                .ToList();

            // Placeholders are appended after sorting, so they come at the end in cabinet order.
            if (addEmptyShelves)
            {
                AddEmptyShelves(result, retrievedLayout);
            }

            return result;
        }

        /// <summary>
        /// A shelf counts as occupied when the first two characters of some location name equal the
        /// shelf name. Every location name must therefore have at least two characters. A free
        /// shelf "03" yields a location "0300" with zero size and coordinates.
        /// </summary>
        private void AddEmptyShelves(List<Location> locations, TBLayout layout)
        {
            var shelves = GetShelfList(layout);
            foreach (var shelf in shelves)
            {
                if (!locations.Any(x => x.Name.Substring(0, 2) == shelf.Name))
                {
                    locations.Add(new Location()
                    {
                        Name = shelf.Name + "00",
                        PositionCode = "0",
                        PositionWidth = 0,
                        PositionDepth = 0,
                        AxisX = 0,
                        AxisY = 0,
                    });
                }
            }
        }

        /// <summary>
        /// Keeps the requested shelf numbers that match a cabinet name parsed as an integer, so
        /// shelves {1, 2, 5} against cabinets "01" and "02" give {1, 2}. The layout is fetched at
        /// once, but the filter is deferred. A non-numeric cabinet name throws FormatException when
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<int> UpdateForAvailableShelves(IEnumerable<int> shelves, long serialNo)
        {
            var machineShelves = GetShelfList(serialNo);
            return shelves.Where(x => machineShelves.Any(m => int.Parse(m.Name) == x));
        }

        public List<Shelf> GetShelfList(long serialNo)
        {
            var retrievedLayout = RetrieveLayout(serialNo);
            return GetShelfList(retrievedLayout);
        }

        private List<Shelf> GetShelfList(TBLayout retrievedLayout)
        {
            return retrievedLayout.Cabinets
                .Select(x => new Shelf
                {
                    Name = x.Name
                })
                .ToList();
        }

        /// <summary>
        /// Sends LAYOUT at level 0 and takes the first layout whose serial matches. A missing reply
        /// throws a plain Exception, and an unmatched serial throws LantarioLayoutException.
        /// </summary>
        private TBLayout RetrieveLayout(long serialNo)
        {
            var reply = _tcp.Send(_commandBuilder.CommandLAYOUT())?.Get<LayoutResponseContent>();
            if (reply == null)
            {
                throw new Exception("Layout cannot be retrieved.");
            }

            var retrievedLayout = reply.FirstOrDefault(x => x.SerialNo.Value.HasValue && x.SerialNo.Value.Value == serialNo);
            if (retrievedLayout == null)
            {
                throw new LantarioLayoutException("LantarioTB300LayoutFailed",
                    $"Serial number {serialNo} not found in the layout retrieved.");
            }

            return retrievedLayout;
        }

        /// <summary>
        /// Values for the level parameter of CommandLAYOUT. RetrieveLayout sends the default 0,
        /// which is Basic.
        /// </summary>
        private enum LevelInfo
        {
            Basic = 0,
            Large = 1,
            Technical = 2,
            Preset = 4,
            Cross = 8,
        }

        /// <summary>
        /// Position status codes from the layout. GetLocations drops positions whose status equals
        /// Invalid.
        /// </summary>
        private enum LayoutPositionStatus
        {
            OK = 0,
            Invalid = 0x20,
        }
    }
}
