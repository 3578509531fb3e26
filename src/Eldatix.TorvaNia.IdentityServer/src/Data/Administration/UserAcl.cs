/*
 * A row of the AccessControl.UserAcl table that holds a user id, a customer id and a deletion
 * flag.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Administration;

internal sealed class UserAcl
{
    public string Id { get; set; }


    public int CustomerId { get; set; }


    public string UserId { get; set; }

    public bool IsDeleted { get; set; }
}
