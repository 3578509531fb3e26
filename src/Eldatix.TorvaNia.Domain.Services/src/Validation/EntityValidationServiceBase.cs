/*
 * Builds EntityValidationResult values for derived validation services. Each Critical overload
 * wraps exactly one EntityValidationMessage with Critical status, and the overloads differ only in
 * whether Id and PlaceHolders are also set. Ok instead uses the parameterless result constructor
 * and passes no message.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    /// <summary>
    /// Holds only protected static helpers, so they are reached from derived classes without an
    /// instance.
    /// </summary>
    public class EntityValidationServiceBase
    {
        protected static EntityValidationResult Critical(string messageKey)
        {
            return new EntityValidationResult(new[]
            {
                new EntityValidationMessage
                {
                    MessageKey = messageKey,
                    Status = ValidationStatus.Critical
                }
            });
        }

        protected static EntityValidationResult Critical(string messageKey, IDictionary<string, string> placeHolders)
        {
            return new EntityValidationResult(new[]
            {
                new EntityValidationMessage
                {
                    MessageKey = messageKey,
                    Status = ValidationStatus.Critical,
                    PlaceHolders = placeHolders
                }
            });
        }

        /// <summary>
        /// Both parameters are strings with messageKey first, so swapping the arguments still
        /// compiles but fills MessageKey and Id the wrong way round.
        /// </summary>
        protected static EntityValidationResult Critical(string messageKey, string id)
        {
            return new EntityValidationResult(new[]
            {
                new EntityValidationMessage
                {
                    Id = id,
                    MessageKey = messageKey,
                    Status = ValidationStatus.Critical
                }
            });
        }

        protected static EntityValidationResult Critical(string messageKey, string id, IDictionary<string, string> placeHolders)
        {
            return new EntityValidationResult(new[]
            {
                new EntityValidationMessage
                {
                    Id = id,
                    MessageKey = messageKey,
                    Status = ValidationStatus.Critical,
                    PlaceHolders = placeHolders
                }
            });
        }

        /// <summary>
        /// Unlike the Critical helpers, no message array is passed here.
        /// </summary>
        protected static EntityValidationResult Ok() => new EntityValidationResult();
    }
}
