/*
 * Links a pick list to one user by its string id.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class PickListUserRelation : PickListRelation
    {
        public string UserId { get; set; }
    }
}
