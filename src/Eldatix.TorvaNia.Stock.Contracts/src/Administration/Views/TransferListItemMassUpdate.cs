/*
 * Carries a transfer list item Id and an optional requested quantity for a mass update.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class TransferListItemMassUpdate : IIdentifyableType
    {
        public string Id { get; set; }

        public int? RequestedQuantity { get; set; }
    }
}
