/*
 * Client view of a pick list: its status, quantity rules, dates, advanced filter and cost
 * allocation filters. For access checks it names itself by Id as a PickList.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    using System;
    using System.Collections.Generic;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Stock.Lookups;

    public class ClientPickList : ClientEntity, Domain.Model.IAuthorizedViewEntity
    {
        public System.String ExternalId { get; set; }
        public System.String Name { get; set; }
        public PickListStatus Status { get; set; }
        public Int32 InvalidReason { get; set; }
        public Boolean AllowChangeQuantity { get; set; }
        public Boolean AllowPickMoreThanRequested { get; set; }
        public Boolean FixedQuantities { get; set; }
        /// <summary>
        /// Both dates are nullable, so a list may have neither.
        /// </summary>
        public System.Nullable<DateTimeOffset> TargetDate { get; set; }
        public System.Nullable<DateTimeOffset> ActiveTillDate { get; set; }
        public PickListAdvancedFilter Filter { get; set; }
        public String CostAllocationSetId { get; set; }
        public CostAllocationFilter[] CostAllocation { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(this.Id, typeof(PickList)) };
        }

        /// <summary>
        /// Explicit interface member that returns the Id the class gets from ClientEntity. Code
        /// typed as IAuthorizedViewEntity therefore reads the same value that GetAuthorizedViewInfo
        /// uses.
        /// </summary>
        string IAuthorizedViewEntity.Id
        {
            get { return this.Id; }
        }
    }
}
