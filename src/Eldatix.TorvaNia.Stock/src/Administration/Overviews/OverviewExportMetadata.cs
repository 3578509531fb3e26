/*
 * Carries what an overview export needs besides the rows: the active filters, column names with
 * visibility and order, image bytes per item and per entity, a date-time format, a time zone with
 * an optional daylight flag, and three item identification settings.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.Overviews
{
    public sealed class OverviewExportMetadata
    {
        public IReadOnlyCollection<string> ActiveFilters { get; set; }

        public IReadOnlyCollection<ColumnInfo> ColumnsInfo { get; set; }

        public IReadOnlyCollection<EntityImageData> ItemImageData { get; set; }

        public IReadOnlyCollection<EntityImageData> EntityImageData { get; set; }

        public string DateTimeFormat { get; set; }

        public string TimeZone { get; set; }

        public bool? TimeZoneAdjustDaylight { get; set; }

        public string ItemIdentification1 { get; set; }

        public string ItemIdentification2 { get; set; }

        public string ItemIdentification3 { get; set; }
    }
}
