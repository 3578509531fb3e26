/*
 * Stores Schedule rows and lets workers claim due schedules. GetAsStarted claims rows in one SQL
 * UPDATE that stamps Started and returns them, so a handed-out schedule is skipped by later calls
 * until Started is null again. The other writes set entity state and save immediately, wrapping
 * save errors the same way ProgressRepository does.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Tasks.Data.Context;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace Eldatix.TorvaNia.Tasks.Data
{
    /// <summary>
    /// Repository that handles instances of type <see cref="Schedule"/>
    /// through a <see cref="DbContext"/>.
    /// </summary>
    public class ScheduleRepository : IScheduleRepository
    {
        private readonly TasksDbContext _context;

        public ScheduleRepository(TasksDbContext context)
        {
            _context = context;
        }

        public virtual IQueryable<Schedule> Get()
        {
            return _context.Set<Schedule>();
        }

        /// <summary>
        /// Claims at most batchSize schedules that are due by toUtc and not yet started, lowest
        /// NextRun first, and SQL Server sorts null NextRun lowest. Example: batchSize 5 with eight
        /// due rows returns five, and a second call returns the other three if no other worker took
        /// them.
        /// </summary>
        public virtual IReadOnlyList<Schedule> GetAsStarted(DateTimeOffset toUtc, int batchSize)
        {
            // UPDLOCK with READPAST lets concurrent callers skip rows another transaction is
            // claiming instead of waiting for them, and OUTPUT INSERTED.* returns the rows as
            // updated. The date literal is formatted from toUtc as given, with no conversion to
            // UTC in this method.
            var sqlQuery = @"SET TRANSACTION ISOLATION LEVEL READ COMMITTED " +
                            "UPDATE [Tasks].[Schedule] " +
                            "SET [Started] = GETUTCDATE() " +
                            "OUTPUT INSERTED.* " +
                            $"WHERE [Id] IN (SELECT TOP({batchSize}) [Id] FROM [Tasks].[{nameof(Schedule)}] " +
                            $"WITH (UPDLOCK, ROWLOCK, READPAST) " +
                            $"WHERE ([{(nameof(Schedule.NextRun))}] <= '{toUtc:yyyy-MM-dd HH:mm:ss.fffffffZ}' OR [{(nameof(Schedule.NextRun))}] IS NULL) AND [{(nameof(Schedule.Started))}] IS NULL " +
                            $"ORDER BY [{(nameof(Schedule.NextRun))}])";

            var datas = new List<Schedule>();
            // Rows come back as Schedule entities tracked by this context, so later Update or
            // UpdateMany calls on them save through it.
            datas.AddRange(_context.Set<Schedule>().SqlQuery(sqlQuery));

            return new ReadOnlyList<Schedule>(datas);
        }

        public void Add(Schedule entry)
        {
            _context.Set<Schedule>().Add(entry);
            SaveChanges();
        }

        public void Update(Schedule entry)
        {
            _context.Entry(entry).State = EntityState.Modified;
            SaveChanges();
        }

        /// <summary>
        /// All entries are marked before a single SaveChanges call, and an empty sequence still
        /// calls SaveChanges, which writes whatever else is pending in the context.
        /// </summary>
        public void UpdateMany(IEnumerable<Schedule> entries)
        {
            foreach (var entry in entries)
            {
                _context.Entry(entry).State = EntityState.Modified;
            }
            SaveChanges();
        }

        public void Delete(Schedule entry)
        {
            _context.Entry(entry).State = EntityState.Deleted;
            SaveChanges();
        }

        /// <summary>
        /// Returns true when at least one entry was written, with the same wrapping of validation,
        /// concurrency and retry-limit failures as ProgressRepository.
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
