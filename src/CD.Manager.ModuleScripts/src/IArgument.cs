/*
 * A read-only view of a script argument except for Value, which ParameterValueEvaluator rewrites.
 */
namespace Eldatix.CD.Manager.ModuleScripts
{
    public interface IArgument
    {
        string Name { get; }
        string PrefixedName { get; }

        object Value { get; set; }
        IExecutionHost ExecutionHost { get; }
    }
}
