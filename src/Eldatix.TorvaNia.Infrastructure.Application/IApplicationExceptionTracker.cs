using System;

namespace Eldatix.TorvaNia.Infrastructure.Application
{
    /// <summary>
    /// Reports an exception to the application's telemetry.
    /// </summary>
    public interface IApplicationExceptionTracker
    {
        void TrackException(Exception exception);
    }
}
