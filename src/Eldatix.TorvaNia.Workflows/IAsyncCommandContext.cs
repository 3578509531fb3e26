namespace Eldatix.TorvaNia.Workflows.Commands
{
    /// <summary>
    /// 087's context of the asynchronous commands (tasks started and the exceptions they raised),
    /// under the name the shop-floor workflows use.
    /// </summary>
    public interface IAsyncCommandContext : AP.Common.Commands.IAsyncCommandContext
    {
    }
}
