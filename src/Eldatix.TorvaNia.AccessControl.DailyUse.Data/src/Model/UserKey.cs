using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.AccessControl.DailyUse;

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// A key (card, tag, fingerprint) of a user (table AccessControl.UserKey).
    /// </summary>
    public class UserKey : Entity
    {
        public string Number { get; set; }

        public DailyUseUserKeyType Type { get; set; }

        public string UserId { get; set; }

        public int? InternalUserId { get; set; }

        public UserView User { get; set; }
    }
}
