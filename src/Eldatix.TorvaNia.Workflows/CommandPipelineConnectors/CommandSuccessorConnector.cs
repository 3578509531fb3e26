namespace Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors
{
    /// <summary>
    /// 087's pipeline builder: each command added becomes the successor of the one before.
    /// </summary>
    public class CommandSuccessorConnector : AP.Common.Commands.CommandPipelineConnectors.CommandSuccessorConnector
    {
    }
}
