/*
 * Holds a user's name parts and role as four settable, unvalidated strings.
 */
namespace Eldatix.TorvaNia.Stock.Integration
{
    public class UserInfo
    {
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Role { get; set; }
    }
}
