/*
 * Bundles serialized-item overview rows with their export filter, on top of the base sorting and
 * column info; Id defaults to the class name.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class SerializedItemOverviewExportModel : OverviewExportModel
    {
        public String Id { get; set; } = "SerializedItemOverviewExportModel";
        public SerializedItemOverview[] ItemOverviews { get; set; }
        public SerializedItemOverviewExportFilter Filter { get; set; }
    }
}
