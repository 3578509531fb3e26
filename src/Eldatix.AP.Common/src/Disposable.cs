/*
 * Base for the dispose pattern. Dispose and the finalizer both go through Dispose(bool), which
 * runs DisposeManagedResources only for an explicit Dispose call and runs
 * DisposeUnmanagedResources in both cases.
 */
using System;

namespace Eldatix.AP.Common
{
    public abstract class Disposable : IDisposable
    {
        private bool _disposed;

        ~Disposable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(
            bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }

                DisposeUnmanagedResources();
            }

            // Set on every path, so any later call to Dispose or the finalizer does nothing more.
            _disposed = true;
        }

        protected virtual void DisposeManagedResources()
        {
            // template method
        }

        protected virtual void DisposeUnmanagedResources()
        {
            // template method
        }
    }
}
