/*
 * Shifts the InternalId values of four access-control tables, and the Internal...Id references
 * between them, by a per-brand offset. Up changes data only on an on-premise installation with
 * exactly one configured brand that is a key of ProductionBrandToModifier and whose administration
 * URI contains one of ProductionAddresses; in any other case it returns without changes.
 * Constraint checking is switched off on all four tables before the updates and switched back on
 * afterwards. Down changes nothing.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Eldatix.TorvaNia.Configuration;

    public partial class InternalId_BrandSpecific_Update : DbMigration
    {
        /// <summary>
        /// Offsets are keyed by brand id, and only rows whose InternalId is below the offset are
        /// shifted. For brand 3, InternalId 42 becomes 3000042, and a second run leaves 3000042
        /// alone because it is not below 3000000.
        /// </summary>
        private static readonly Dictionary<int, int> ProductionBrandToModifier =
            new Dictionary<int, int>
            {
                { 1, 4000000 },
                { 3, 3000000 },
                { 4, 2000000 },
                { 5, 1000000 },
            };

        /// <summary>
        /// Each entry is matched case-insensitively as a substring of the administration base URI.
        /// </summary>
        private static readonly string[] ProductionAddresses =
            new[]
            {
                "portal-one.example", // 1
                "portal-five.example", // 5
                "portal-four.example", // 4
                "portal-three.example", // 3
                "portal-six.example", // 6
            };

        public override void Up()
        {
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                // Cloud is handled by maintenance admins manually
                return;
            }

            // A null Brands list yields null, which is not equal to 1, so a missing list also
            // exits here.
            if (SecuritySettings.Instance.Brands?.Count != 1)
            {
                // SmartDesk installations are processed with maintenance admins manually
                return;
            }

            var brand = SecuritySettings.Instance.Brands.Single();
            if (!ProductionBrandToModifier.ContainsKey(brand))
            {
                // Only handle production brands.
                return;
            }

            // Exits when no address matches; a null AdministrationBaseUri makes every comparison
            // non-true, so it exits as well.
            if (ProductionAddresses.All(address => ConnectivitySettings.Instance.AdministrationBaseUri?.ToLower().Contains(address.ToLower()) != true))
            {
                // VEcommerce leftover
                return;
            }
  
            // Every update below adds this same value to the ids and to their references, so rows
            // that point at each other stay linked.
            var modifier = ProductionBrandToModifier[brand];

            var tables = new[]
            {
                "AccessControl.AccessPermissionView",
                "AccessControl.UserGroupView",
                "AccessControl.UserKey",
                "AccessControl.UserView",
            };

            foreach (var table in tables)
            {
                // Disables foreign key and check constraints, so that rows that reference each
                // other can be shifted one table at a time without intermediate violations.
                Sql("alter table " + table + " nocheck constraint all");
            }
  
            // Access Permission
            Sql($"update AccessControl.AccessPermissionView set InternalId = InternalId + {modifier} where InternalId < {modifier}");

            // User Group
            Sql($"update AccessControl.UserGroupView set InternalId = InternalId + {modifier}, InternalAccessPermissionId = InternalAccessPermissionId + {modifier} where InternalId < {modifier}");

            // User Key
            Sql($"update AccessControl.UserKey set InternalId = InternalId + {modifier} where InternalId < {modifier}");

            // User
            Sql($"update AccessControl.UserView set InternalId = InternalId + {modifier}, InternalUserGroupId = InternalUserGroupId + {modifier}, InternalAccessPermissionId = InternalAccessPermissionId + {modifier} where InternalId < {modifier}");

            foreach (var table in tables)
            {
                // WITH CHECK re-validates existing rows against the re-enabled constraints, so any
                // reference that no longer matches its target makes this statement fail.
                Sql("alter table " + table + " with check check constraint all");
            }
        }
        
        public override void Down()
        {
            // Not possible to restore values as the migration is a one way road so we do not care.
        }
    }
}
