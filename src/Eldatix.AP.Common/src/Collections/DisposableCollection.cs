/*
 * Collection of disposables that, when disposed itself, disposes each item it holds in index
 * order.
 */
namespace Eldatix.AP.Common.Collections
{
    using System;
    using System.Collections.ObjectModel;

    public class DisposableCollection<T> : Collection<T>, IDisposable
        where T : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call a no-op; items removed before disposal are not
            // disposed.
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (T v in this)
                    {
                        v.Dispose();
                    }
                }
            }
            _disposed = true;
        }
    }
}
