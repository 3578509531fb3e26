/*
 * Holds the outcome of one execution: the cast output, the exit code, and the error and warning
 * texts collected during the run; the constructor turns null arrays into empty ones, so Errors and
 * Warnings are never null.
 */
namespace Eldatix.CD.PowerShell
{
    /// <summary>
    /// Immutable once built, and only this assembly can create it, since the constructor is
    /// internal.
    /// </summary>
    public class PowerShellResult<T>
    {
        internal PowerShellResult(T result, int exitCode, string[] errors, string[] warnings)
        {
            Result = result;
            ExitCode = exitCode;
            Errors = errors ?? new string[0];
            Warnings = warnings ?? new string[0];
        }

        public T Result { get; }
        public int ExitCode { get; }
        public string[] Errors { get; }
        public string[] Warnings { get; }
    }
}
