using System;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Domain.Services.Tracking
{
    /// <summary>
    /// Writes the tracked entity changes to the change-tracking store in the background.
    /// </summary>
    public interface IChangeTrackingProcessor : IDisposable
    {
        Task StartConsumingAsync();
    }
}
