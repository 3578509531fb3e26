/*
 * Bundles picked-items overview rows with their export filter, on top of the base sorting and
 * column info; Id starts as the class name but can be set.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class PickedItemsOverviewExportModel : OverviewExportModel
    {
        public String Id { get; set; } = "PickedItemsOverviewExportModel";
        public PickedItemsOverview[] ItemOverviews { get; set; }
        public PickedItemsOverviewExportFilter Filter { get; set; }
    }
}
