using System;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    /// <summary>
    /// Where a synchronization run writes its messages and failures.
    /// </summary>
    internal interface ILoggingContext
    {
        void LogVerbose(string message);

        void LogInfo(string message);

        void LogWarning(string message);

        void LogFailureEvent(Exception ex);

        void LogFailureEvent(string message);
    }
}
