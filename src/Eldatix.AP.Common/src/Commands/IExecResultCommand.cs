/*
 * Run contract that yields a value, either blocking or as a task.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System.Threading.Tasks;

    public interface IExecResultCommand<TResult>
    {
        TResult Execute();

        Task<TResult> ExecuteAsync();
    }
}
