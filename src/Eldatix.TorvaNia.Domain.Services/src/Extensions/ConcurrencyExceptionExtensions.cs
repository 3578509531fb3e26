/*
 * Classifies and resolves exceptions from Entity Framework saves and related operations. The Is*
 * predicates test the exception and, for most, its direct inner exception. The resolvers then act
 * on the single entry that failed: client-wins refreshes the original values so a retry overwrites
 * the stored row, database-wins reloads the entity, and detach stops tracking it. Each resolver
 * rethrows the exception when it is not the expected type, and Entries.Single throws unless there
 * is exactly one entry. GetDescription and GetEntityId turn the failed entries into text for
 * reporting.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class ConcurrencyExceptionExtensions
    {
        /// <summary>
        /// The next SaveChanges compares against the freshly read database values, so the client's
        /// current values win.
        /// </summary>
        public static void ResolveDbUpdateConcurrencyExceptionAsClientWin(this Exception exception)
        {
            var dbUpdateException = (DbUpdateException) exception.AsDbUpdateConcurrencyException();
            if (dbUpdateException == null) throw exception;
            var entry = dbUpdateException.Entries.Single();
            entry.OriginalValues.SetValues(entry.GetDatabaseValues());

            var modifyable = entry.Entity as IModifyableType;
            if (modifyable != null)
            {
                // Version is taken from the refreshed original values so the entity carries the
                // stored version. If that column is null, Version becomes null.
                modifyable.Version = (int?) entry.OriginalValues["Version"];
            }
        }

        public static void ResolveDbUpdateConcurrencyExceptionAsDatabaseWin(this Exception exception)
        {
            var dbUpdateException = (DbUpdateException) exception.AsDbUpdateConcurrencyException();
            if (dbUpdateException == null) throw exception;
            var entry = dbUpdateException.Entries.Single();
            // Reload overwrites both the current and the original values with the stored row,
            // which discards local edits.
            entry.Reload();
        }

        public static void ResolveConstraintsValidationExceptionAsDetached(this Exception exception)
        {
            // This accepts any DbUpdateException, not only a concurrency one. Detaching keeps the
            // next save from retrying the failed change.
            var dbUpdateException = exception as DbUpdateException;
            if (dbUpdateException == null) throw exception;
            var entry = dbUpdateException.Entries.Single();
            entry.State = EntityState.Detached;
        }

        public static bool IsDbUpdateConcurrencyException(this Exception exception)
        {
            // Only one level of nesting is checked, so a deeper DbUpdateConcurrencyException
            // yields false. A null exception yields false.
            return exception is DbUpdateConcurrencyException || exception?.InnerException is DbUpdateConcurrencyException;
        }

        public static bool IsUniqueKeyConstraintsValidationException(this Exception exception)
        {
            var dbUpdateException = exception as DbUpdateException;

            // All three tests must hold. With no entries, the state defaults to Unchanged, so the
            // result is false. The SqlException may sit either directly inside the exception or
            // one level deeper.
            if (exception is DbUpdateException
                && (dbUpdateException?.Entries?.FirstOrDefault()?.State ?? EntityState.Unchanged) == EntityState.Added
                && ((exception.InnerException as SqlException)?.Number == 2601
                    || (exception.InnerException?.InnerException as SqlException)?.Number == 2601))
            {
                return true;
            }
            return false;
        }

        public static bool IsPrimaryKeyConstraintsValidationException(this Exception exception)
        {
            var dbUpdateException = exception as DbUpdateException;

            // This has the same shape as the unique-key check but matches SqlException number
            // 2627.
            if (exception is DbUpdateException
                && (dbUpdateException?.Entries?.FirstOrDefault()?.State ?? EntityState.Unchanged) == EntityState.Added
                && ((exception.InnerException as SqlException)?.Number == 2627
                    || (exception.InnerException?.InnerException as SqlException)?.Number == 2627))
            {
                return true;
            }
            return false;
        }

        public static bool IsConstraintsValidationException(this Exception exception)
        {
            var dbUpdateException = exception as DbUpdateException;

            // The match uses the HResult, an Added first entry, and the name of the method that
            // threw the inner UpdateException. No SqlException number is checked.
            if (exception is DbUpdateException
                && (dbUpdateException as DbUpdateException)?.HResult == -2146233087
                && (dbUpdateException?.Entries?.FirstOrDefault()?.State ?? EntityState.Unchanged) == EntityState.Added
                && (exception.InnerException as UpdateException)?.TargetSite?.Name == "ValidateConstraints")
            {
                return true;
            }
            return false;
        }

        public static bool IsCOMException(this Exception exception)
        {
            return exception is COMException || exception?.InnerException is COMException;
        }

        public static bool IsFileLoadException(this Exception exception)
        {
            return exception is FileLoadException || exception?.InnerException is FileLoadException;
        }

        public static bool IsBlobUpdateConcurrencyException(this Exception exception)
        {
            // Flatten unwraps nested aggregates, so any leaf message containing "(412)" matches.
            // The second test also matches a non-aggregate exception whose own message contains
            // that text.
            return exception is AggregateException && ((AggregateException) exception).Flatten().InnerExceptions?.Any(x => x.Message?.Contains("(412)") ?? false) == true 
                || exception?.Message?.Contains("(412)") == true;
        }

        public static DbUpdateConcurrencyException AsDbUpdateConcurrencyException(this Exception exception)
        {
            // This returns null when neither the exception nor its direct inner exception matches.
            // The resolvers rely on that null to rethrow.
            return exception as DbUpdateConcurrencyException ?? exception?.InnerException as DbUpdateConcurrencyException;
        }

        public static string GetEntityId(this DbUpdateException exception)
        {
            // This yields null when the exception, its entries, or the Id value is null.
            return exception?.Entries?.FirstOrDefault()?.Property("Id")?.CurrentValue?.ToString();
        }

        public static string GetDescription(this DbUpdateConcurrencyException exception)
        {
            var entries = exception?.Entries;

            if (entries == null)
            {
                return null;
            }

            var description = new StringBuilder();

            foreach (var entry in exception.Entries)
            {
                var entity = entry.Entity;

                if (entity != null)
                {
                    // Separators are appended even when a property is missing. For example, an
                    // entity with Id 5, Name x and no CustomerId gives "[Id:5, Name:x, ]".
                    // Segments for several entities are joined with no separator between them.
                    description.Append("Concurrency conflict - '" + entity.GetUnproxyTypeName() + "' entity [");
                    AddPropertyDescription(description, nameof(Entity.Id), entity);
                    description.Append(", ");
                    AddPropertyDescription(description, nameof(ConfigurationEntity.Name), entity);
                    description.Append(", ");
                    AddPropertyDescription(description, nameof(CustomerEntity.CustomerId), entity);
                    description.Append("]");
                }                
            }

            return description.ToString();
        }

        private static void AddPropertyDescription(StringBuilder builder, string name, object entity)
        {
            // This does an exact-name lookup among public properties. A missing property appends
            // nothing, and a null value prints nothing after the colon.
            var nameProperty = entity.GetType().GetProperties().FirstOrDefault(x => x.Name == name);

            if (nameProperty != null)
            {
                builder.Append($"{nameProperty.Name}:{nameProperty.GetValue(entity)}");
            }
        }
    }
}
