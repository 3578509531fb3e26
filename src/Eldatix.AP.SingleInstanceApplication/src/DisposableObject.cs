/*
 * Gives derived classes one disposal path that both Dispose and the finalizer use. The overridable
 * Dispose(bool) runs at most once, with true for an explicit call and false from the finalizer.
 * After that, CheckNotDisposed throws for the object.
 */
using System;

namespace Eldatix.AP.SingleInstanceApplication
{
    public abstract class DisposableObject : IDisposable
    {
        private bool _disposed;

        ~DisposableObject()
        {
            DoDispose(false);
        }

        public void Dispose()
        {
            DoDispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void CheckNotDisposed(string objectName = null)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(objectName ?? GetType().FullName);
            }
        }

        /// <summary>
        /// Both entry points funnel here. The flag is set only after Dispose(disposing) returns, so
        /// if that override throws, the object stays undisposed and a later call runs it again.
        /// </summary>
        private void DoDispose(bool disposing)
        {
            if (_disposed) return;

            Dispose(disposing);
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }

            _disposed = true;
        }
    }
}
