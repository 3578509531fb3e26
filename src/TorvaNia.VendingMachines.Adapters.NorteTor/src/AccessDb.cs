/*
 * Reads the ASK positions and groups of one box from an Access database file through the Jet OLE
 * DB provider. Before querying, each method checks that DatabasePath is set and that the file
 * exists. It then opens a fresh connection for the call, fills a DataSet, maps each row to a plain
 * object and closes the connection in finally. The box number becomes the device id by adding 10,
 * so box 1 reads device 11. Errors raised while querying or mapping are rethrown wrapped, with the
 * cause as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Data.OleDb;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public partial class AccessDb
    {
        /// <summary>
        /// &lt;filepath&gt; is replaced with DatabasePath whenever a connection is made, so
        /// changing DatabasePath takes effect on the next call.
        /// </summary>
        private string _connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=<filepath>";

        public string DatabasePath { get; set; }

        /// <summary>
        /// Rows come back ordered by selection. The four measurement columns are cast directly to
        /// double, so they must be stored as double or the cast throws and is wrapped below.
        /// </summary>
        public List<Ask200Location> GetLocations(short boxNo)
        {
            if (StandIn != null)
                return StandIn.GetLocations(boxNo);
            if (string.IsNullOrWhiteSpace(DatabasePath))
            {
                throw new Exception("AccessDb: Database path is not set.");
            }
            if (!File.Exists(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path '{DatabasePath}' file does not exist.");
            }

            var locations = new List<Ask200Location>();

            OleDbConnection conn = null;
            try
            {

            var ds = new DataSet();
            conn = new OleDbConnection(_connString.Replace("<filepath>", DatabasePath));
            // Box 1 gives device 11 and box 28 gives device 38, the range noted on BoxNumber in
            // ASK200CommandBuilder.
            var device = 10 + boxNo;
            var adapter = new OleDbDataAdapter( $"SELECT selection, axisxmm, axisymm, positionwidthmm, positiondepthmm, pos_code FROM positions WHERE Device = {device} ORDER BY selection", conn);
            conn.Open();
            adapter.Fill(ds, "positions");

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                var record = new Ask200Location
                {
                    Name = row["selection"].ToString(),
                    PositionCode = row["pos_code"].ToString(),
                    AxisX = (double)row["axisxmm"],
                    AxisY = (double)row["axisymm"],
                    PositionWidth = (double)row["positionwidthmm"],
                    PositionDepth = (double)row["positiondepthmm"]
                };
                // A negative X is clamped to 0, while Y, width and depth are kept as read.
                if (record.AxisX < 0.0) { record.AxisX = 0.0; }
                locations.Add(record);
            }

            return locations;
            }
            catch (Exception ex)
            {
                // The path checks above throw unwrapped; only errors from opening, filling or
                // mapping get this wrapper.
                throw new Exception("AccessDb - GetLocationSettings error.", ex);
            }
            finally
            {
                // Runs on success and failure alike, so the connection is closed before the list
                // is returned or the exception propagates.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Returns the box's group names in whatever order the database yields them, since the
        /// query has no ORDER BY.
        /// </summary>
        public List<Ask200Shelf> GetShelfList(short boxNo)
        {
            if (StandIn != null)
                return StandIn.GetShelfList(boxNo);
            OleDbConnection conn = null;

            if (string.IsNullOrWhiteSpace(DatabasePath))
            {
                throw new Exception("AccessDb: Database path is not set.");
            }
            if (!File.Exists(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path '{DatabasePath}' file does not exist.");
            }

            var shelves = new List<Ask200Shelf>();
            try
            {

                var ds = new DataSet();
                conn = new OleDbConnection(_connString.Replace("<filepath>", DatabasePath));
                var device = 10 + boxNo;
                var adapter = new OleDbDataAdapter($"SELECT group_name FROM groups WHERE device = {device}", conn);
                conn.Open();
                adapter.Fill(ds, "groups");

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var record = new Ask200Shelf
                    {
                        Name = row["group_name"].ToString()
                    };
                    shelves.Add(record);
                }

                return shelves;
            }
            catch (Exception ex)
            {
                throw new Exception("AccessDb - GetShelfList error.", ex);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
        }
    }
}
