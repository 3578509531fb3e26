using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.AccessControl.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// A password valid for one login by the given method (table AccessControl.OneTimeCredential).
    /// </summary>
    public class OneTimeCredential : Entity
    {
        public string Password { get; set; }

        public string UserId { get; set; }

        public AuthenticationMethod Method { get; set; }
    }
}
