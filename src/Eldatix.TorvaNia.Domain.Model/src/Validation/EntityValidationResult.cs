/*
 * Carries the messages produced by validating an entity. Each message has a message key, a status
 * and placeholders, and the result reports whether any of them is critical.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model.Validation
{
    public class EntityValidationMessage
    {
		#region Properties
		public string Id { get; set; }
        public string MessageKey { get; set; }
        public ValidationStatus Status { get; set; }
        public IDictionary<string, string> PlaceHolders { get; set; }
		#endregion

        #region Overrides
        /// <summary>
        /// Appends the Id only when one is present, e.g. "Required - 7" or just "Required".
        /// </summary>
        public override string ToString()
        {
            var text = MessageKey;
            if (!string.IsNullOrEmpty(Id))
            {
                text += " - " + Id;
            }
            return text;
        }
        #endregion
    }

    public class EntityValidationResult
    {
        #region Properties
        /// <summary>
        /// True when at least one message has Critical status. False for an empty array.
        /// </summary>
        public bool IsCritical
        {
            get
            {
                if (Messages != null)
                {
                    return Messages.Any(m => m.Status == ValidationStatus.Critical);
                }
                return false;
            }
        }

        public EntityValidationMessage[] Messages { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Copies the sequence into an array once, so later changes to the source do not affect the
        /// result. A null argument throws.
        /// </summary>
        public EntityValidationResult(IEnumerable<EntityValidationMessage> messages)
        {
            Messages = messages.ToArray();
        }

        public EntityValidationResult()
        {
            // With no messages, IsCritical is false and ToString returns an empty string.
            Messages = new EntityValidationMessage[0];
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Joins each message's text with commas, e.g. "Required - 7, TooLong".
            return string.Join(", ", Messages.Select(m => m.ToString()));
        }
        #endregion
    }
}
