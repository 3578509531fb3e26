/*
 * Reads box locations and shelf lists from "ASK_askcontrol.mdb" one directory above the folder of
 * NorteTorSettings.Instance.LocationConfigPath. It uses one AccessDb instance whose DatabasePath
 * is set again before every query. GetLocations first deletes ssbox.csv from the config folder and
 * can then add placeholder entries for shelves that have no location.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class ASK200Storage
    {
        private AccessDb _db;

		public ASK200Storage()
        {
            _db = new AccessDb();
        }

        /// <summary>
        /// ssbox.csv sits in the same folder as the configured location file.
        /// </summary>
        public string GetSettingsFileName()
        {
            // SSBox location
            return Path.Combine(Path.GetDirectoryName(NorteTorSettings.Instance.LocationConfigPath), "ssbox.csv"); ;
        }

        /// <summary>
        /// The csv is deleted before the database check, so it is gone even when the method then
        /// throws.
        /// </summary>
        public List<Ask200Location> GetLocations(short boxNo, bool addEmptyShelves)
        {
            // First, delete old SSBox location
            var ssBoxLocationFile = GetSettingsFileName();
            if (File.Exists(ssBoxLocationFile))
                File.Delete(ssBoxLocationFile);

            string accessDatabasePath = Path.Combine(Path.GetDirectoryName(NorteTorSettings.Instance.LocationConfigPath), @"..", "ASK_askcontrol.mdb");
            
            if (!File.Exists(accessDatabasePath))
				throw new Exception($"Access database file '{accessDatabasePath}' does not exist.");

			_db.DatabasePath = accessDatabasePath;
            var locations = _db.GetLocations(boxNo);
			if(addEmptyShelves)
				AddEmptyShelves(locations, boxNo);

			return locations;
        }

		/// <summary>
		/// A shelf counts as occupied when any location name starts with its name; otherwise, for
		/// example, shelf "07" gets a zero-sized entry "0700".
		/// </summary>
		private void AddEmptyShelves(List<Ask200Location> locations, short boxNo)
		{
			foreach (var shelf in GetShelfList(boxNo))
			{
				if (!locations.Any(x => x.Name.Substring(0, 2) == shelf.Name))
					locations.Add(new Ask200Location
					{
						Name = shelf.Name + "00",
						PositionCode = "0",
						PositionWidth = 0,
						PositionDepth = 0,
						AxisX = 0,
						AxisY = 0
					});
			}
		}

		/// <summary>
		/// Keeps the requested numbers that equal a shelf name read as an integer, so "07" matches
		/// 7, and the input order is kept; a non-numeric shelf name throws.
		/// </summary>
		public IEnumerable<int> UpdateForAvailableShelves(IEnumerable<int> shelfs, short boxNo)
		{
			var machineShelves = GetShelfList(boxNo);

			return shelfs.Where(x => machineShelves.Any(m => Int32.Parse(m.Name) == x));
		}

		public List<Ask200Shelf> GetShelfList(short boxNo)
		{
			string accessDatabasePath = Path.Combine(Path.GetDirectoryName(NorteTorSettings.Instance.LocationConfigPath), @"..", "ASK_askcontrol.mdb");

			if (!File.Exists(accessDatabasePath))
				throw new Exception($"Access database file '{accessDatabasePath}' does not exist.");

			_db.DatabasePath = accessDatabasePath;
			return _db.GetShelfList(boxNo);
		}
	}
}
