/*
 * Links a pick list to one user group by its string id.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class PickListUserGroupRelation : PickListRelation
    {
        public string UserGroupId { get; set; }
    }
}
