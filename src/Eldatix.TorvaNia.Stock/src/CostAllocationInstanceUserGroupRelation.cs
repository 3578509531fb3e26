/*
 * Links a cost allocation instance to one user group id.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class CostAllocationInstanceUserGroupRelation : CostAllocationInstanceRelation
    {
        public string UserGroupId { get; set; }

        /// <summary>
        /// Needs CostAllocationInstance and its Definition set; otherwise reading Definition.Value
        /// throws.
        /// </summary>
        public override string ToString()
        {
            return "CaDefinitionToUserGroupRelation(name=" + this.CostAllocationInstance.Definition.Value + ",userGroupId=" + UserGroupId + ")";
        }
    }
}
