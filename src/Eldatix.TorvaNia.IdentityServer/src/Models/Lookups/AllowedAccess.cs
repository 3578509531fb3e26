/*
 * Combinable bit flags for what a user may access. None is 0.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    [Flags]
    public enum AllowedAccess
    {
        None = 0,
        ERP = 1,
        External = 2,
        Administrator = 4,
        AdminPortal = 8,
        ShopFloorInterface = 16
    }
}
