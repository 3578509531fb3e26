/*
 * Extension helpers that turn timings and exceptions into the text that ManagerEventSource logs.
 * Installation errors are also turned into messages returned to the caller.
 */
using Eldatix.CD.Manager.Installation;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

namespace Eldatix.CD.Manager.Logging
{
    public static class ManagerEventSourceExtensions
    {
        /// <summary>
        /// Picks a unit by size. Under 10 s it shows rounded milliseconds, so 2.5 s gives 2500ms.
        /// Under 60 s it shows one decimal of seconds, so 12.34 s gives 12.3s. Longer times show
        /// the minutes and seconds parts, so 75 s gives 01:15.
        /// </summary>
        public static void Performance(this ManagerEventSource eventSource, string message, TimeSpan elapsedTime)
        {
            string time;

            if (elapsedTime.TotalSeconds < 10)
            {
                time = $"{elapsedTime.TotalMilliseconds:0ms}";
            }
            else
            {
                if (elapsedTime.TotalSeconds < 60)
                {
                    time = $"{elapsedTime.TotalSeconds:#.0s}";
                }
                else
                {
                    time = $"{elapsedTime:mm\\:ss}";
                }
            }

            eventSource.Performance(message, time);
        }

        public static void Error(this ManagerEventSource eventSource, Exception exception)
        {
            eventSource.Error(exception?.ToString());
        }

        public static void StartupError(this ManagerEventSource eventSource, Exception exception)
        {
            eventSource.StartupError(exception?.ToString());
        }

        /// <summary>
        /// Logs the composition message followed by each root cause on its own indented line.
        /// </summary>
        public static void StartupError(this ManagerEventSource eventSource, CompositionException exception)
        {
            var indent = "    ";
            var rootCausesTrace =
                string.Join(Environment.NewLine,
                    GetRootCauses(exception).Select(x => indent + x).ToArray());
            eventSource.StartupError(exception.Message + Environment.NewLine + rootCausesTrace);
        }

        /// <summary>
        /// Mono's MEF has no RootCauses; there the causes are read from the errors, in a separate
        /// method so that RootCauses is only compiled where it exists.
        /// </summary>
        private static IEnumerable<object> GetRootCauses(CompositionException exception)
        {
            return Environment.OSVersion.Platform == PlatformID.Unix
                ? exception.Errors.Select(x => (object)x.Exception ?? x.Description)
                : GetRootCausesOfFramework(exception);
        }

        private static IEnumerable<object> GetRootCausesOfFramework(CompositionException exception)
        {
            return exception.RootCauses;
        }

        /// <summary>
        /// Logs the full exception text. The text returned is only the chain of messages, outer to
        /// inner, one per line.
        /// </summary>
        public static string InstallationError(this ManagerEventSource eventSource, Exception exception)
        {
            if (exception is AggregateException)
            {
                return InstallationError(eventSource, (AggregateException)exception);
            }
			eventSource.InstallationError(exception.ToString());
			return GetExceptionMessage(exception);
        }
		
		private static string GetExceptionMessage(Exception exception)
		{
			var messageBuilder = new StringBuilder();
			BuildExceptionMessage(exception, messageBuilder);
			return  messageBuilder.ToString();
		}

		private static void BuildExceptionMessage(Exception exception, StringBuilder messageBuilder)
		{
			if (exception.InnerException == null)
			{
				messageBuilder.Append(exception.Message);
			}
			else
			{
				messageBuilder.AppendLine(exception.Message);
				BuildExceptionMessage(exception.InnerException, messageBuilder);
			}
		}

		/// <summary>
		/// Logs each inner exception on its own, using the general overload, which also unpacks
		/// nested aggregates. It returns only the inner exceptions' top-level messages, each
		/// followed by a line break.
		/// </summary>
		private static string InstallationError(this ManagerEventSource eventSource, AggregateException exception)
        {
			var stringBuilder = new StringBuilder();
			foreach (var inner in exception.InnerExceptions)
			{
				InstallationError(eventSource, inner);
				stringBuilder.AppendLine(inner.Message);
			}
			return stringBuilder.ToString();
		}
    }
}
