using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Workflows.Commands
{
    /// <summary>
    /// A command (087's) that can also be run with a cancellation token.
    /// </summary>
    public interface IExecCommand : AP.Common.Commands.IExecCommand
    {
        void Execute(CancellationToken token);

        Task ExecuteAsync(CancellationToken token);
    }

    /// <summary>
    /// A command with a result (087's) that can also be run with a cancellation token.
    /// </summary>
    public interface IExecResultCommand<TResult> : AP.Common.Commands.IExecResultCommand<TResult>
    {
        TResult Execute(CancellationToken token);

        Task<TResult> ExecuteAsync(CancellationToken token);
    }

    /// <summary>
    /// 087's successor-chain command with the token of the run: ExecuteAsync(token) hands it to this
    /// command and to every command after it, which read it as Token.
    /// </summary>
    public abstract class SuccessorHandlerCommand : AP.Common.Commands.SuccessorHandlerCommand, IExecCommand
    {
        protected CancellationToken Token { get; set; }

        public void Execute(CancellationToken token)
        {
            SetToken(token);
            Execute();
        }

        public Task ExecuteAsync(CancellationToken token)
        {
            SetToken(token);
            return Task.Run(() => Execute(), token);
        }

        protected void SetToken(CancellationToken token)
        {
            for (AP.Common.Commands.IExecCommand command = this; command != null; command = (command as AP.Common.Commands.SuccessorHandlerCommand)?.Successor)
            {
                if (command is SuccessorHandlerCommand tokenCommand)
                {
                    tokenCommand.Token = token;
                }
            }
        }
    }

    /// <summary>
    /// What OnRetry is told before a command runs again.
    /// </summary>
    public sealed class RetryInfo
    {
        public RetryInfo(Type type, Exception exception, int retryNumber, TimeSpan delay)
        {
            Type = type;
            Exception = exception;
            RetryNumber = retryNumber;
            Delay = delay;
        }

        public Type Type { get; }

        public Exception Exception { get; }

        public int RetryNumber { get; }

        public TimeSpan Delay { get; }
    }

    /// <summary>
    /// A command whose own work runs again when it fails with one of the exception types to handle
    /// (its own, or DefaultExceptionTypesToHandle when it names none), also when such an exception
    /// arrives wrapped in an AggregateException: up to MaximumRetries times, waiting RetryDelay times
    /// the retry number before each. The last failure, and any other exception, goes on to the caller.
    /// </summary>
    public abstract class RetrySuccessorHandlerCommand : SuccessorHandlerCommand
    {
        private readonly Type[] _exceptionTypesToHandle;

        protected RetrySuccessorHandlerCommand() : this(null)
        {
        }

        protected RetrySuccessorHandlerCommand(Type[] exceptionTypesToHandle)
        {
            _exceptionTypesToHandle = exceptionTypesToHandle;
            OnExecuteDecorator = (onExecute, command) => ExecuteWithRetries(onExecute);
        }

        public static Type[] DefaultExceptionTypesToHandle { get; set; } = Type.EmptyTypes;

        public static Action<RetryInfo> OnRetry { get; set; }

        private const int MaximumRetries = 3;

        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        private void ExecuteWithRetries(Action onExecute)
        {
            for (var retryNumber = 1; ; retryNumber++)
            {
                try
                {
                    onExecute();
                    return;
                }
                catch (Exception exception) when (retryNumber <= MaximumRetries && IsToHandle(exception))
                {
                    var delay = TimeSpan.FromTicks(RetryDelay.Ticks * retryNumber);
                    OnRetry?.Invoke(new RetryInfo(GetType(), exception, retryNumber, delay));
                    Token.WaitHandle.WaitOne(delay);
                    Token.ThrowIfCancellationRequested();
                }
            }
        }

        private bool IsToHandle(Exception exception)
        {
            var types = _exceptionTypesToHandle ?? DefaultExceptionTypesToHandle ?? Type.EmptyTypes;
            var exceptions = exception is AggregateException aggregate ? aggregate.Flatten().InnerExceptions.ToArray() : new[] { exception };
            return exceptions.Any(e => types.Any(type => type.IsInstanceOfType(e)));
        }
    }

    public class ExecuteActionCommand : SuccessorHandlerCommand
    {
        private readonly Action<CancellationToken> _action;

        public ExecuteActionCommand(Action action) : this(token => action())
        {
        }

        public ExecuteActionCommand(Action<CancellationToken> action)
        {
            _action = action;
        }

        protected override void OnExecute()
        {
            _action(Token);
        }
    }

    /// <summary>
    /// Runs the commands after it; an exception among them is handed to onException and, with
    /// rethrow, thrown on.
    /// </summary>
    public class OnExceptionCommand : SuccessorHandlerCommand
    {
        private readonly bool _rethrow;
        private readonly Action<Exception> _onException;

        public OnExceptionCommand(bool rethrow, Action<Exception> onException)
        {
            _rethrow = rethrow;
            _onException = onException;
        }

        public override void Execute()
        {
            try
            {
                base.Execute();
            }
            catch (Exception exception)
            {
                _onException(exception);
                if (_rethrow)
                {
                    throw;
                }
            }
        }

        protected override void OnExecute()
        {
        }
    }

    /// <summary>
    /// Stops the pipeline here when the condition holds.
    /// </summary>
    public class StopProcessingOnConditionCommand : SuccessorHandlerCommand
    {
        private readonly Func<bool> _stopCondition;

        public StopProcessingOnConditionCommand(Func<bool> stopCondition)
        {
            _stopCondition = stopCondition;
        }

        protected override void OnExecute()
        {
            enableSuccessorCall = !_stopCondition();
        }
    }

    /// <summary>
    /// The first command of a pipeline with a result: runs the commands after it, then reads the
    /// result.
    /// </summary>
    public class ResultCommand<TResult> : SuccessorHandlerCommand, IExecResultCommand<TResult>
    {
        private readonly Func<TResult> _getResult;

        public ResultCommand(Func<TResult> getResult)
        {
            _getResult = getResult;
        }

        protected override void OnExecute()
        {
        }

        TResult AP.Common.Commands.IExecResultCommand<TResult>.Execute()
        {
            Execute();
            return _getResult();
        }

        Task<TResult> AP.Common.Commands.IExecResultCommand<TResult>.ExecuteAsync()
        {
            return Task.Run(() => ((AP.Common.Commands.IExecResultCommand<TResult>)this).Execute());
        }

        TResult IExecResultCommand<TResult>.Execute(CancellationToken token)
        {
            SetToken(token);
            return ((AP.Common.Commands.IExecResultCommand<TResult>)this).Execute();
        }

        Task<TResult> IExecResultCommand<TResult>.ExecuteAsync(CancellationToken token)
        {
            SetToken(token);
            return Task.Run(() => ((AP.Common.Commands.IExecResultCommand<TResult>)this).Execute(), token);
        }
    }
}
