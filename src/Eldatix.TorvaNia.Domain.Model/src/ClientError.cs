/*
 * Holds one error report with its message, location, stack trace and time.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model
{
	public sealed class ClientError
	{
		#region Properties

		public string Message { get; set; }

        public string Location { get; set; }

        public string StackTrace { get; set; }

        public DateTimeOffset Date { get; set; }

		#endregion

        #region Overrides

        public override string ToString()
        {
            // Renders the date, message and location on one line and the stack trace on the next.
            // A null part adds nothing to the concatenation.
            return Date + ": " + Message + " @ " + Location + Environment.NewLine + StackTrace;
        }

        #endregion
    }
}
