/*
 * Links a cost allocation instance to one user id.
 */
namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model;

    public class CostAllocationInstanceUserRelation : CostAllocationInstanceRelation
    {
        public string UserId { get; set; }

        /// <summary>
        /// Needs CostAllocationInstance and its Definition set, because it reads Definition.Value
        /// and otherwise throws.
        /// </summary>
        public override string ToString()
        {
            return "CaDefinitionToUserGroupRelation(name=" + this.CostAllocationInstance.Definition.Value + ",userId=" + UserId + ")";
        }
    }
}
