/*
 * Fluent contract for setting up and running a PowerShell command. Every configuration method
 * returns the executor, so calls can be chained before a final Execute. Execute<T> casts the
 * pipeline output to T, while Execute() leaves Result unset. The script or file to run is chosen
 * through UseScript or UseFile on PowerShellExecutor, which are not part of this interface.
 */
namespace Eldatix.CD.PowerShell
{
    public interface IPowerShellExecutor
    {
        PowerShellResult<T> Execute<T>();
        PowerShellResult<object> Execute();
        IPowerShellExecutor AddParameter(string name, object value);
        IPowerShellExecutor AddParameter(string name);
        IPowerShellExecutor ImportModule(string moduleName);
        IPowerShellExecutor EnableDebugOuput();
        IPowerShellExecutor EnableVerboseOutput();
        IPowerShellExecutor SetProxyVariable(string variableName, object proxyObject);
        IPowerShellExecutor SetExecutionPolicy(ExecutionPolicy executionPolicy);
        IPowerShellExecutor SetMessageOutput(MessageOutput outputType, bool addScriptErrorCallStack);
        IPowerShellExecutor SetMessageOutput(MessageOutput outputType);
        IPowerShellExecutor SetWorkingDirectory(string path);
    }
}
