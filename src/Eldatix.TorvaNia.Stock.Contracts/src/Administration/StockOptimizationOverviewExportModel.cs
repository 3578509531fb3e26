/*
 * Bundles exported stock optimization rows with their filter; the rows are named Overviews, not
 * ItemOverviews as in the other export models, and Id defaults to the class name.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class StockOptimizationOverviewExportModel : OverviewExportModel
    {
        public String Id { get; set; } = "StockOptimizationOverviewExportModel";
        public StockOptimizationExportOverview[] Overviews { get; set; }
        public StockOptimizationOverviewExportFilter Filter { get; set; }
    }
}
