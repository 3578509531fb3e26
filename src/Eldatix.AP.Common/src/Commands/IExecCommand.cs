/*
 * Run contract: blocking, awaitable, or started with no handle kept.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System.Threading.Tasks;


    public interface IExecCommand
    {
        void Execute();
        Task ExecuteAsync();
        void ExecuteFireAndForget();
    }

}
