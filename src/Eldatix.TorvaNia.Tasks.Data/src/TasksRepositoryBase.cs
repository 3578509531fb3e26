/*
 * Generic base for repositories of TaskEntry or derived types. The single-entry writes set state
 * and save at once. GetAsReady lets several workers claim new entries in batches without taking
 * the same row twice, by updating and returning them in one SQL statement. Subclasses supply
 * DatabaseName, the schema used in that SQL.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Eldatix.TorvaNia.Tasks.Data
{
    public abstract class TasksRepositoryBase<T> : ITasksRepositoryBase<T> where T : TaskEntry
    {
        protected readonly DbContext _context;

        protected abstract string DatabaseName { get; }

        public TasksRepositoryBase(DbContext context)
        {
            _context = context;
        }

        public virtual void Add(T entry)
        {
            _context.Set<T>().Add(entry);
            SaveChanges();
        }

        public virtual void Update(T entry)
        {
            _context.Entry(entry).State = EntityState.Modified;
            SaveChanges();
        }

        public virtual void Delete(T entry)
        {
            _context.Entry(entry).State = EntityState.Deleted;
            SaveChanges();
        }

        public virtual IQueryable<T> Get()
        {
            return _context.Set<T>();
        }

        /// <summary>
        /// Returns an empty sequence when count is below 1 or no names are given. Otherwise it
        /// marks up to count New entries that have a matching name and were created before the
        /// server's current UTC time as Processing, and returns them as tracked entities.
        /// </summary>
        public virtual IEnumerable<T> GetAsReady(string[] names, int count, params int[] lowPriorityCustomers)
        {
            if (count < 1 || names == null || names.Length == 0)
            {
                return Enumerable.Empty<T>();
            }

            // Builds placeholders that match the positional values, so names A and B give
            // "@p0,@p1", which Entity Framework binds to the first and second elements of
            // nameValues.
            var nameParameters = string.Join(",", names.Select((x, i) => "@p" + i));
            // A null name is sent as an empty string, so it matches only rows whose Name is empty.
            var nameValues = names.Select(x => (object)(x ?? string.Empty)).ToArray();

            // With no low-priority customers the list becomes -1, which keeps the IN clause
            // non-empty as SQL Server requires.
            var prioritize = string.Join(",", (lowPriorityCustomers != null && lowPriorityCustomers.Any() ? lowPriorityCustomers : new[] { -1 }));

            // Low-priority customers sort after all others, because CASE yields 1 for them, and
            // then the oldest Created comes first. Example: count 2, low-priority customer 9, and
            // New rows from customer 3 at 10:00, 9 at 09:00 and 4 at 11:00 claim the rows of 3 and
            // 4.
            var sqlQuery = $"SET TRANSACTION ISOLATION LEVEL READ COMMITTED " +
                            $"UPDATE TOP ({count}) [{DatabaseName}].[{typeof(T).Name}] " +
                            $"SET [{nameof(TaskEntry.Status)}] = {(int)TaskStatus.Processing} " +
                            $"OUTPUT inserted.* " +
                            $"WHERE [Id] IN (SELECT TOP ({count}) [Id] FROM [{DatabaseName}].[{typeof(T).Name}] " +
                            $"WITH (UPDLOCK, ROWLOCK, READPAST) " +
                            $"WHERE [{nameof(TaskEntry.Name)}] IN ({nameParameters}) AND" +
                            $"([{nameof(TaskEntry.Status)}] = {(int)TaskStatus.New}) AND ([{nameof(TaskEntry.Created)}] < GETUTCDATE()) " +
                            $"ORDER BY CASE WHEN [{nameof(TaskEntry.CustomerId)}] IN ({ prioritize }) THEN 1 ELSE 0 END, [{nameof(TaskEntry.Created)}])";

            // ToList runs the statement at once, so the claim happens inside this call and not
            // when the caller enumerates.
            return _context.Set<T>().SqlQuery(sqlQuery, nameValues).ToList();
        }

        /// <summary>
        /// Returns true when at least one entry was written. Validation, concurrency and
        /// retry-limit failures are rethrown wrapped, and any other exception passes through
        /// unchanged.
        /// </summary>
        private bool SaveChanges()
        {
            try
            {
                return _context.SaveChanges() > 0;
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                throw new InvalidOperationException("Unable to perform save. " + ex.GetMessage(), ex);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateConcurrencyException ex)
            {
                throw new Exception(ExceptionMessages.ConcurrencyUpdateMessage.ToString(), ex);
            }
            catch (System.Data.Entity.Infrastructure.RetryLimitExceededException ex)
            {
                throw new Exception(ExceptionMessages.RetryLimitExceeded.ToString(), ex);
            }
        }
    }
}
