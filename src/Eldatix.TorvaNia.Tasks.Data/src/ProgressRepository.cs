/*
 * Stores Progress rows through the TasksDbContext passed to its constructor. Each write sets the
 * entity's state, saves at once and turns Entity Framework's save errors into exceptions with
 * readable messages. Get hands back the DbSet itself, so callers compose queries that run when
 * enumerated.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Tasks.Data.Context;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace Eldatix.TorvaNia.Tasks.Data
{
    /// <summary>
    /// Repository that handles instances of type <see cref="Progress"/>
    /// through a <see cref="DbContext"/>.
    /// </summary>
    public class ProgressRepository : IProgressRepository
    {
        /// <summary>
        /// Supplied by the caller, and entities read or written here stay tracked by this context.
        /// </summary>
        private readonly TasksDbContext _context;

        public ProgressRepository(TasksDbContext context)
        {
            _context = context;
        }

        public virtual IQueryable<Progress> Get()
        {
            return _context.Set<Progress>();
        }

        public void Add(Progress entry)
        {
            _context.Set<Progress>().Add(entry);
            SaveChanges();
        }

        public void Update(Progress entry)
        {
            // Setting Modified attaches a detached entity and marks every property changed, so all
            // columns are written, not only the edited ones.
            _context.Entry(entry).State = EntityState.Modified;
            SaveChanges();
        }

        public void Delete(Progress entry)
        {
            // On a detached entity only the key needs to be set for this delete to target its row.
            _context.Entry(entry).State = EntityState.Deleted;
            SaveChanges();
        }

        /// <summary>
        /// Returns true when at least one entry was written. Validation, concurrency and
        /// retry-limit failures are rethrown wrapped with the original as inner exception, and
        /// anything else propagates unchanged.
        /// </summary>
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
