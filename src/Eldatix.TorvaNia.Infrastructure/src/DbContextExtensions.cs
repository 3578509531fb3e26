/*
 * Wraps DbContext.SaveChanges so validation, concurrency and retry-limit failures surface with
 * readable messages, keeping the original exception as the inner exception. The validation message
 * lists every failing entity with its property errors.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using Eldatix.TorvaNia.Domain.Model;
using System.Data.Entity.Core.EntityClient;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// Saves the changes with more detailed exception messages.
        /// </summary>
        public static int SaveChangesWithWrappedExceptions(this DbContext dbContext)
        {
            try
            {
                return dbContext.SaveChanges();
            }
            catch (DbEntityValidationException dbEntityValidationException)
            {
                // Validation errors become InvalidOperationException; exception types not caught
                // here propagate unchanged.
                throw new InvalidOperationException($"Unable to perform save. {dbEntityValidationException.GetMessage()}", dbEntityValidationException);
            }
            catch (DbUpdateConcurrencyException dbUpdateConcurrencyException)
            {
                // Concurrency and retry failures carry a fixed message from ExceptionMessages
                // instead of entity details.
                throw new Exception(ExceptionMessages.ConcurrencyConflictMessage.ToString(), dbUpdateConcurrencyException);
            }
            catch (RetryLimitExceededException retryLimitExceededException)
            {
                throw new Exception(ExceptionMessages.RetryFailedMessage.ToString(), retryLimitExceededException);
            }
        }
    }

    public static class DbEntityValidationExceptionExtenstions
    {
        public static string GetMessage(this DbEntityValidationException exception)
        {
            var result = new StringBuilder();

            foreach (var validationResult in exception.EntityValidationErrors)
            {
                result.Append($"Entity of type \"{validationResult.Entry.Entity.GetType().Name}\" in state \"{validationResult.Entry.State}\" has the following validation errors:");

                foreach (var dbValidationError in validationResult.ValidationErrors)
                {
                    // Pieces are appended with no separator, for example: Entity of type "Order"
                    // in state "Added" has the following validation errors:- Property: "Name",
                    // Error: "Required".
                    result.Append("- Property: \"" + dbValidationError.PropertyName + "\", Error: \"" +
                        dbValidationError.ErrorMessage + "\"");
                }
            }

            return result.ToString();
        }
    }
}
