using System;

namespace Eldatix.TorvaNia.Integration.Accessories.Contracts.Security
{
    /// <summary>
    /// A reader of security keys (Coges keys) that reports keys inserted and removed.
    /// </summary>
    public interface ISecurityKeyAdapter : IDisposable
    {
        event EventHandler<KeyEventArgs> KeyInserted;

        event EventHandler<KeyEventArgs> KeyRemoved;

        void StartListnening();

        void StopListnening();
    }
}
