/*
 * Export payload holding item overviews and the filter used; its Id defaults to the string
 * "ItemOverviewExportModel".
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

    public sealed class ItemOverviewExportModel : OverviewExportModel
    {
        public string Id { get; set; } = nameof(ItemOverviewExportModel);

        public ItemOverview[] ItemOverviews { get; set; }

        public ItemOverviewExportFilter Filter { get; set; }
    }
}
