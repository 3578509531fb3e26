/*
 * Base for the export models, adding sort entries and column info; each SortModel names a column,
 * gives a direction flag and has an integer priority.
 */
using System;
using Eldatix.TorvaNia.Stock.Administration.Overviews;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public abstract class OverviewExportModel
    {
        public SortModel[] Sorting { get; set; }
        public ColumnInfo[] ColumnsInfo { get; set; }
    }

    public class SortModel
    {
        public String Column { get; set; }
        public Boolean Ascending { get; set; }
        public Int32 Priority { get; set; }
    }
}
