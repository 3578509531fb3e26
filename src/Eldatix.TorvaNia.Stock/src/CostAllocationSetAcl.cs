namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model.AccessControl;

    using AclType = Eldatix.TorvaNia.Domain.Model.Lookups.AclType;

    /// <summary>
    /// Contains access rights for user or user group for the set.
    /// </summary>
    public class CostAllocationSetAcl : Acl
    {
        /// <summary>
        /// Set ID (public).
        /// </summary>
        public string SetId { get; set; }

        /// <summary>
        /// Set internal ID (private).
        /// </summary>
        public int SetInternalId { get; set; }

        /// <summary>
        /// Associated set.
        /// </summary>
        public virtual CostAllocationSet Set { get; set; }

        /// <summary>
        /// EntityId is the public SetId, not SetInternalId, and it stays null while SetId is unset,
        /// even if Set is assigned.
        /// </summary>
        public override string EntityId => SetId;
    }
}
