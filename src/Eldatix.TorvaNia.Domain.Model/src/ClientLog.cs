/*
 * Holds one log record with its level, message, time and stack trace, and formats it for display.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Domain.Model
{
	public sealed class ClientLog
	{
		#region Properties

        public string StackTrace { get; set; }

		public string Message { get; set; }

		public DateTimeOffset Date { get; set; }

        public EventLevel Level { get; set; }

		#endregion

		#region Overrides

		public override string ToString()
		{
            // Both branches show the date in local time. Error records add the stack trace on a
            // following line. Other levels show the level in brackets and leave out the stack
            // trace.
            if(Level == EventLevel.Error)
            {
                return Date.ToLocalTime() + ": " + Message + " " + Environment.NewLine + StackTrace;
            }
            else
            {
                return Date.ToLocalTime() + ": [" + Level.ToString() + "] " + Message;
            }
		}

		#endregion
	}
}
