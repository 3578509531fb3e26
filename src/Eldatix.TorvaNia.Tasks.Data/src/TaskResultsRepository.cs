/*
 * Keeps one TaskResult per customer and task name. Add inserts, and if the insert fails it moves
 * the new LastCompleted onto the existing row instead. Update writes every column of the given
 * entity, and Get returns the DbSet for composing queries.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Tasks.Data.Context;

namespace Eldatix.TorvaNia.Tasks.Data
{
    public class TaskResultsRepository : ITaskResultsRepository
    {
        private readonly TasksDbContext _context;

        public TaskResultsRepository(TasksDbContext context)
        {
            _context = context;
        }

        public virtual void Add(TaskResult entry)
        {
            try
            {
                _context.Set<TaskResult>().Add(entry);
                // After a failed save the new entry is still tracked as Added, so it is detached
                // before Update, or the next save would retry the insert. Single throws when no
                // row or more than one matches CustomerId and Name. A concurrency failure never
                // reaches this catch, since SaveChanges rethrows it as a plain Exception. Example:
                // customer 7 already has a result named Import with Id 12, so the new entry gets
                // Id 12 and row 12 gets its LastCompleted.
                SaveChanges();
            }
            catch (DbUpdateException)
            {
                // We assume this exception is due to a unique restraint violation

                // Get the existing entry
                var exisitingEntry = Get().Single(x => x.CustomerId == entry.CustomerId && x.Name == entry.Name);

                // Copy the id of the existing entry
                entry.Id = exisitingEntry.Id;

                // Detach the new entry
                _context.Entry(entry).State = EntityState.Detached;

                // Update the time
                exisitingEntry.LastCompleted = entry.LastCompleted;

                // The existing row is tracked from the query above, and Update marks it Modified
                // and saves it.
                Update(exisitingEntry);
            }
        }

        public virtual void Update(TaskResult entry)
        {
            _context.Entry(entry).State = EntityState.Modified;
            SaveChanges();
        }

        public virtual IQueryable<TaskResult> Get()
        {
            return _context.Set<TaskResult>();
        }

        private bool SaveChanges()
        {
            try
            {
                return _context.SaveChanges() > 0;
            }
            catch (DbEntityValidationException ex)
            {
                throw new InvalidOperationException("Unable to perform save. " + ex.GetMessage(), ex);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                throw new Exception(ExceptionMessages.ConcurrencyUpdateMessage.ToString(), ex);
            }
            catch (RetryLimitExceededException ex)
            {
                throw new Exception(ExceptionMessages.RetryLimitExceeded.ToString(), ex);
            }
            catch (Exception)
            {
                // Throw the exception
                throw;
            }
        }
    }
}
