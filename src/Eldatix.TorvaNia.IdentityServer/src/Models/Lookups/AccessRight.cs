/*
 * Bit flags for access rights. AllCrud is 47 = 1+2+4+8+32, so it leaves Execute (16) out.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    [Flags]
    internal enum AccessRight
    {
        None = 0,
        Create = 1,
        Read = 2,
        Update = 4,
        Delete = 8,
        Execute = 16,
        ShopFloorInterfaceRead = 32,
        AllCrud = 47
    }
}
