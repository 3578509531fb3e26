/*
 * Reads a box's storage positions and shelf names from a local database file over OLE DB, for a
 * box id given as a short. Both public methods share one flow: check DatabasePath, build a
 * connection string from ConnStringTemplate, substitute the box number into a SQL template, fill a
 * DataSet, map each row, and close the connection in finally. The class is marked Obsolete, so
 * callers get a compiler warning. DatabasePath must name an existing file before either call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    [Obsolete("Used for development purposes only")]
    internal class AccessDb
    {
        /// <summary>
        /// Joins shelves to cabinets to boxes and keeps only the rows of one box. #BOX_ID# is
        /// replaced as text with the number, so 7 gives "WHERE t.idp = 7".
        /// </summary>
        const string ShelvesSqlTemplate = @"SELECT shelf_name, t.Serial_number FROM (shelves AS s
INNER JOIN cabinets AS c ON s.idp_cabinet = c.idp)
INNER JOIN tb_boxes AS t ON c.idp_box = t.idp
WHERE t.idp = #BOX_ID#";

        /// <summary>
        /// Uses the same join chain, extended down to positions. Rows are sorted by selection, and
        /// the returned list keeps that order.
        /// </summary>
        const string PositionsSqlTemplate = @"SELECT selection, axisxmm, axisymm, positionwidthmm, positiondepthmm, pos_code FROM ((positions AS p
INNER JOIN shelves AS s ON p.Idp_shelf = s.Idp)
INNER JOIN cabinets AS c ON s.idp_cabinet = c.idp)
INNER JOIN tb_boxes AS t ON c.idp_box = t.idp
WHERE t.idp = #BOX_ID#
ORDER BY selection";

        const string ConnStringTemplate = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=<filepath>";

        public string DatabasePath { get; set; }

        /// <summary>
        /// Returns one Location per position row of the box. The path checks run before the try, so
        /// they throw unwrapped. Any failure inside, such as opening, querying or a cast, is
        /// rethrown wrapped, with the original as InnerException.
        /// </summary>
        public List<Location> GetLocations(short boxNo)
        {
            if (string.IsNullOrWhiteSpace(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path is not set.");
            }
            if (!File.Exists(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path '{DatabasePath}' file does not exist.");
            }

            var locations = new List<Location>();
            OleDbConnection conn = null;
            try
            {
                var dataSet = new DataSet();
                var connString = ConnStringTemplate.Replace("<filepath>", DatabasePath);
                conn = new OleDbConnection(connString);

                var positionsCmd = new OleDbCommand(PositionsSqlTemplate.Replace("#BOX_ID#", boxNo.ToString()), conn);
                var dbAdapter = new OleDbDataAdapter(positionsCmd);
                conn.Open();
                dbAdapter.Fill(dataSet, "positions");

                // Fill names the table "positions", but it is read as Tables[0], the only table in
                // this fresh DataSet.
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // The double casts throw InvalidCastException if a column holds DBNull or
                    // another numeric type, and that lands in the catch below.
                    var location = new Location
                    {
                        Name = dataRow["selection"].ToString(),
                        PositionCode = dataRow["pos_code"].ToString(),
                        AxisX = (double)dataRow["axisxmm"],
                        AxisY = (double)dataRow["axisymm"],
                        PositionWidth = (double)dataRow["positionwidthmm"],
                        PositionDepth = (double)dataRow["positiondepthmm"],
                    };
                    // A negative X is clamped, so -3.5 becomes 0. Y, width and depth are kept as
                    // read.
                    if (location.AxisX < 0)
                    {
                        location.AxisX = 0;
                    }
                    locations.Add(location);
                }
                return locations;
            }
            catch (Exception ex)
            {
                throw new Exception("AccessDb - GetLocationSettings error.", ex);
            }
            finally
            {
                // conn stays null if the constructor rejects the connection string. The guard
                // avoids a NullReferenceException that would hide the original error.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Returns one Shelf per shelf row of the box, with the same checks, wrapping and cleanup
        /// as GetLocations.
        /// </summary>
        public List<Shelf> GetShelfList(short boxNo)
        {
            OleDbConnection conn = null;

            if (string.IsNullOrWhiteSpace(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path is not set.");
            }
            if (!File.Exists(DatabasePath))
            {
                throw new Exception($"AccessDb: Database path '{DatabasePath}' file does not exist.");
            }

            var shelves = new List<Shelf>();

            try
            {
                var dataSet = new DataSet();
                var connString = ConnStringTemplate.Replace("<filepath>", DatabasePath);
                conn = new OleDbConnection(connString);

                var shelvesCmd = new OleDbCommand(ShelvesSqlTemplate.Replace("#BOX_ID#", boxNo.ToString()), conn);
                var dbAdapter = new OleDbDataAdapter(shelvesCmd);
                conn.Open();
                dbAdapter.Fill(dataSet, "shelves");

                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    var shelf = new Shelf { Name = dataRow["shelf_name"].ToString() };
                    shelves.Add(shelf);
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
