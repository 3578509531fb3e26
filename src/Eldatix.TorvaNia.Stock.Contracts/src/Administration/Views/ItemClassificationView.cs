/*
 * Shows an item's identification fields together with its cost of picks, its share and cumulative
 * share of total cost, and both its actual and proposed ItemClassification. The two percentages
 * are ints, so only whole percents fit. GetAuthorizedViewInfo returns a new one-entry array that
 * pairs Id with the Item type, so this view's Id serves as the item's id for authorization.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ItemClassificationView : IAuthorizedViewEntity, IAPItemIdentificationView
    {
        public string Id { get; set; }

        public string ItemName { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemDescription { get; set; }

        public ItemType ItemType { get; set; }

        public int? PackageQuantity { get; set; }

        public string CategoryId { get; set; }

        public string VendorId { get; set; }

        public string ManufacturerId { get; set; }

        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public decimal CostOfPicks { get; set; }

        public int PercentageOfTotalCost { get; set; }

        public int CumulativePercentageOfTotalCost { get; set; }

        public ItemClassification ActualClassification { get; set; }

        public ItemClassification ProposedClassification { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.Id, typeof(Item))
            };
        }
    }
}
