/*
 * User as this client exposes it: name parts, employee and badge identifiers, and whether the
 * passport status is active.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class User
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string EmployeeId { get; set; }
        public string BadgeNumber { get; set; }
        public bool Active {  get; set; }
    }
}
