/*
 * Supplies the access-control lookup lists, each an Id with its allowed string values. Get returns
 * eight lookups: five built by FromEnum from enum types and three fixed ones defined here, two of
 * which take their values from enum member names through nameof.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure
{
    public class AccessControlLookupRepository : LookupRepository
    {
        static readonly Lookup UserKeyTypeEnum = new Lookup
        {
            Id = "UserKeyType",
            Values = new[] { $"{nameof(UserKeyType.User)}", $"{nameof(UserKeyType.ApiKey)}", $"{nameof(UserKeyType.ServiceAccount)}" }
        };

        /// <summary>
        /// These values are plain literals rather than nameof expressions, so they do not follow
        /// any enum rename and must be edited here by hand.
        /// </summary>
        static readonly Lookup ServiceAccessTypeEnum = new Lookup
        {
            Id = "ServiceAccessType",
            Values = new[] { "Disabled", "Forever", "1Hour", "24Hour" }
        };

        static readonly Lookup SupportAccessTypeEnum = new Lookup
        {
            Id = "SupportAccessType",
            Values = new[] { $"{nameof(Lookups.SupportAccessType.Disabled)}", $"{nameof(Lookups.SupportAccessType.AdminPortal)}", $"{nameof(Lookups.SupportAccessType.UserPortal)}" }
        };

        /// <summary>
        /// A new array is built on each call, but the three static lookups inside it are the same
        /// shared instances every time.
        /// </summary>
        public override IQueryable<Lookup> Get()
        {
            return new[]
            {
                FromEnum<TimeUnits>(),
                FromEnum<Lookups.RestrictionType>(),
                FromEnum<Lookups.AvailabilityType>(),
                FromEnum<PrivilegeCode>(),
                FromEnum<Lookups.PrivilegeGroupCode>(),
                SupportAccessTypeEnum,
                UserKeyTypeEnum,
                ServiceAccessTypeEnum
            }.AsQueryable();
        }
    }
}
