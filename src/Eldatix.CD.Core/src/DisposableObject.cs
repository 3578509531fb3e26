using System;

namespace Eldatix.CD.Core
{
	/// <summary>
	/// Disposal runs at most once, from Dispose or the finalizer; derived classes override
	/// Dispose(bool).
	/// </summary>
	public abstract class DisposableObject: IDisposable 
	{
		#region Fields

		private bool _disposed;

		#endregion

		#region Methods

		~DisposableObject() => DoDispose(false);


		public void Dispose() => DoDispose(true);
		
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// End users of this object shall not call this method. It is for use in the methods of derived classes.
		/// Throws an ObjectDisposedException if this object is already disposed.
		/// </summary>
		/// <exception cref="ObjectDisposedException" />
		protected void CheckNotDisposed(string objectName = null) {
			if (_disposed) {
				throw new ObjectDisposedException(objectName ?? GetType().FullName);
			}
		}

		private void DoDispose(bool disposing) {
			if (!_disposed) {
				// The flag is set only after the override returns, so CheckNotDisposed still
				// passes inside it.
				Dispose(disposing);
				if (disposing) {
					GC.SuppressFinalize(this);
				}

				_disposed = true;
			}
		}

		#endregion
	}
}
