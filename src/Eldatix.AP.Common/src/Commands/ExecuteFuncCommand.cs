/*
 * Chain step that stores the function's return value in a holder supplied by the caller, so code
 * outside the chain can read it after Execute.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class ExecuteFuncCommand<TResult> : SuccessorHandlerCommand
    {
        private readonly Func<TResult> func;
        private readonly Result<TResult> result;

        public ExecuteFuncCommand(Func<TResult> func, Result<TResult> result)
        {
            this.func = func;
            this.result = result;
        }

        protected override void OnExecute()
        {
            result.Value = func();
        }

        /// <summary>
        /// Nested holder, used as ExecuteFuncCommand&lt;T&gt;.Result&lt;T&gt; to match the
        /// constructor.
        /// </summary>
        public class Result<TResult2>
        {
            public TResult2 Value { get; set; }
        }
    }
}
