/*
 * Adapts async execute and can-execute delegates to the synchronous WPF ICommand. CanExecute
 * starts a background evaluation unless one is running and answers with the last cached result;
 * when an evaluation finishes, the cache is updated and CanExecuteChanged is raised on the
 * dispatcher so the UI asks again. Execute runs on the thread pool and proceeds only if the cached
 * value is true, re-evaluating first in ReevaluateCanExecute mode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Eldatix.CD.Core.UI
{
	public enum ExecuteMode {
		UseLastCanExecuteValue, ReevaluateCanExecute
	};
	
	public class AsyncCommand<T> : ICommand
	{
		#region Fields

		/// <summary>
		/// Flags are ints accessed through Interlocked because evaluations may finish on threads
		/// other than the UI callers'.
		/// </summary>
		private int _canExecute;
		private int _evaluatingCanExecute;
		private readonly ExecuteMode _executeMode;
		private readonly Func<T, CancellationToken, Task> _executeAsync;
		private readonly Func<T, CancellationToken, Task<bool>> _canExecuteAsync;
		private CancellationTokenSource _canExecuteCancellationTokenSource;

		#endregion

		#region Constructors
		
		public AsyncCommand(ExecuteMode executeMode, Func<T, CancellationToken, Task> executeAsync, Func<T, CancellationToken, Task<bool>> canExecuteAsync) {
			if (executeAsync == null) {
				throw new ArgumentNullException(nameof(executeAsync));
			}
			if (canExecuteAsync == null) {
				throw new ArgumentNullException(nameof(canExecuteAsync));
			}

			_executeMode = executeMode;
			_executeAsync = executeAsync;
			_canExecuteAsync = canExecuteAsync;
		}

		public AsyncCommand(Func<T, CancellationToken, Task> executeAsync) {
			if (executeAsync == null) {
				throw new ArgumentNullException(nameof(executeAsync));
			}

			_executeMode = ExecuteMode.UseLastCanExecuteValue;
			_executeAsync = executeAsync;
			_canExecuteAsync = null;
			// Without a predicate CanExecute always returns true, and a cached true lets Execute
			// pass its check; the other constructor starts at false until an evaluation completes.
			CanExecuteValue = true;
		}

		#endregion
		#region Properties
		
		private bool EvaluatingCanExecute {
			get => Interlocked.CompareExchange(ref _evaluatingCanExecute, 0, 0) == 1;
			set => Interlocked.Exchange(ref _evaluatingCanExecute, value ? 1 : 0);
		}

		private bool CanExecuteValue {
			get {
				return Interlocked.CompareExchange(ref _canExecute, 0, 0) == 1;
			}
			set {
				Interlocked.Exchange(ref _canExecute, value ? 1 : 0);
			}
		}

		#endregion

		#region Implementation of ICommand

		public bool CanExecute(object parameter) {
			if (_canExecuteAsync == null) {
				return true;
			}

			AsynchronouslyEvaluateCanExecute((T)parameter);
			return CanExecuteValue;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter) {
			CancellationToken token = CancellationToken.None;
			T param = (T)parameter;
			Task.Run(async () => {
				if (_executeMode == ExecuteMode.ReevaluateCanExecute) {
					// If a newer evaluation cancels this one, the awaited continuation is canceled
					// and the await throws, so the command body does not run.
					await EvaluateCanExecuteAsync(param);
				}

				if (CanExecuteValue) {
					await _executeAsync(param, token);
				}
			}, token);
		}

		public void ReevaluateExecuteChanged() {
			RaiseCanExecuteChanged();
		}

		#endregion

		#region Private Methods

		private void AsynchronouslyEvaluateCanExecute(T param) {
			if (EvaluatingCanExecute) {
				return;
			}

#pragma warning disable 4014
			EvaluateCanExecuteAsync(param);
#pragma warning restore 4014
		}

		private Task EvaluateCanExecuteAsync(T param) {
			// Starting an evaluation cancels the previous one, whose continuation shares that
			// token, so a superseded result does not overwrite the cache unless its continuation
			// had already begun.
			_canExecuteCancellationTokenSource?.Cancel();
			_canExecuteCancellationTokenSource = new CancellationTokenSource();

			EvaluatingCanExecute = true;
			return _canExecuteAsync(param, _canExecuteCancellationTokenSource.Token)
				.ContinueWith(t => {
					// A fault counts as false; a cancellation leaves the last value unchanged.
					if (t.Status == TaskStatus.RanToCompletion) {
						CanExecuteValue = t.Result;
					}
					else if (t.Status != TaskStatus.Canceled) {
						CanExecuteValue = false;
					}
					RaiseCanExecuteChanged();
					EvaluatingCanExecute = false;
				}, _canExecuteCancellationTokenSource.Token);
		}

		private void RaiseCanExecuteChanged() {
			InvokeOnUiThread(() => { CanExecuteChanged?.Invoke(this, EventArgs.Empty); });
		}

		private void InvokeOnUiThread(Action action) {
			// Dispatcher.Invoke blocks the caller until the handlers have run on the application's
			// UI thread.
			Application.Current.Dispatcher.Invoke(action);
		}

		#endregion
	}
}
