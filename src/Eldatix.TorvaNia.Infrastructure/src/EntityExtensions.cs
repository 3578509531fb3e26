/*
 * Stamps and copies the audit fields shared by ComplexType and Entity. FillComplexType initialises
 * a new record from the current thread's claims principal, while the From methods copy identity
 * and audit values from an existing record onto another and return the target for chaining.
 */
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class EntityExtensions
    {
        private const int InitialVersion = 1;

        public static void FillComplexType(this ComplexType type)
        {
            var principal = Thread.CurrentPrincipal as ClaimsPrincipal;
            // UtcNow is read twice, so CreatedOn and LastModified can differ by a few ticks.
            type.CreatedOn = DateTimeOffset.UtcNow;
            type.CreatedBy = principal.GetUserName();
            type.LastModified = DateTimeOffset.UtcNow;
            type.ModifiedBy = principal.GetUserName();
            type.CustomerId = principal.GetCustomerId();
            // New records start at version 1; IsDeleted and InternalId are left as they are.
            type.Version = InitialVersion;
        }

        public static T FillComplexTypeFrom<T, TU>(this T type, TU source)
            where T: ComplexType
            where TU: ComplexType
        {
            type.InternalId = source.InternalId;
            type.CreatedBy = source.CreatedBy;
            type.CreatedOn = source.CreatedOn;
            type.ModifiedBy = source.ModifiedBy;
            type.LastModified = source.LastModified;
            type.Version = source.Version;
            type.IsDeleted = source.IsDeleted;
            type.CustomerId = source.CustomerId;
            return type;
        }

        public static T FillEntityFrom<T,TU>(this T entity, TU source)
            where T : Entity
            where TU : Entity
        {
            entity.FillComplexTypeFrom(source);
            // Id is the only field copied beyond those FillComplexTypeFrom copies.
            entity.Id = source.Id;
            return entity;
        }
    }
}
