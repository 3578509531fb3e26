/*
 * Collects a script or script file, parameters, modules and options through fluent calls, then
 * runs it on each Execute call in a freshly created host, runspace and PowerShell instance. Inside
 * that instance it first runs preference and Set-Location commands, then attaches error and
 * progress stream handlers, invokes the main command, casts the output, reads $LASTEXITCODE and
 * packs it all into a PowerShellResult. The host user interface receives this executor, and
 * messages come back through the explicit IMessageHandler members to the protected virtual
 * OnMessage and OnProgress, which subclasses override. Script failures come out as
 * PowerShellScriptException, and any other unexpected failure comes out as PowerShellException.
 */
namespace Eldatix.CD.PowerShell
{
    using Resources;
    using Interfaces;
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using System.Management.Automation.Host;
    using System.Management.Automation.Runspaces;
    using System.Reflection;

    public class PowerShellExecutor: IPowerShellExecutor, IMessageHandler
    {
        /// <summary>
        /// A dictionary of named parameters to use in the command.
        /// </summary>
        private readonly Dictionary<string, object> _parameters;

        /// <summary>
        /// A list of switches (parameters without value).
        /// </summary>
        private readonly List<string> _switches;

        /// <summary>
        /// A set of module names to import.
        /// </summary>
        private readonly HashSet<string> _importModuleNames;

        /// <summary>
        /// The script to execute.
        /// </summary>
        private string _script;

        /// <summary>
        /// A script file name to execute.
        /// </summary>
        private string _scriptFile;

        /// <summary>
        /// An optional proxy object to pass to the runspace.
        /// </summary>
        private object _proxyObject;

        /// <summary>
        /// An optional proxy variable name.
        /// </summary>
        private string _proxyVariableName;

        /// <summary>
        /// A value indicating whether debug output should be written
        /// to the message handler.
        /// </summary>
        private bool _enableWriteDebugOutput;

        /// <summary>
        /// A value indicating whether verbose output should be written
        /// to the message handler.
        /// </summary>
        private bool _enableWriteVerboseOutput;

        /// <summary>
        /// Defines when messages passed to message hanlders.
        /// </summary>
        private MessageOutput _messageOutputType;

        /// <summary>
        /// A value indicating whether the call stack of scripts
        /// should be printed with errors.
        /// </summary>
        private bool _printErrorCallStack;

        /// <summary>
        /// An optional execution policy to use.
        /// </summary>
        private ExecutionPolicy? _executionPolicy;

        /// <summary>
        /// The working directory (the folder where scripts are executed from).
        /// </summary>
        private string _workingDirectory;

        /// <summary>
        /// A function that returns the script stack trace of an error record.
        /// </summary>
        private static Func<ErrorRecord, string> _scriptStackTraceMethod;

        /// <summary>
        /// Defaults: debug and verbose output off, messages delivered immediately, and error call
        /// stacks printed unless SetMessageOutput(type, false) turns them off.
        /// </summary>
        public PowerShellExecutor()
        {
            _enableWriteDebugOutput = false;
            _enableWriteVerboseOutput = false;
            _switches = new List<string>();
            _parameters = new Dictionary<string, object>();
            _importModuleNames = new HashSet<string>();
            _messageOutputType = MessageOutput.Immediate;
            _printErrorCallStack = true;
        }

        /// <summary>
        /// The text is later run as a script block (isScript true); if UseFile was also called, the
        /// file takes precedence.
        /// </summary>
        public IPowerShellExecutor UseScript(string script)
        {
            if (script == null)
                throw new ArgumentNullException(nameof(script));

            _script = script;
            return this;
        }

        /// <summary>
        /// The file's existence is checked here, at configuration time; when run, the name becomes
        /// a command path rather than script text.
        /// </summary>
        public IPowerShellExecutor UseFile(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));

            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(string.Format(Strings.ScriptFileNotFound,
                    filename), filename);
            }

            _scriptFile = filename;
            return this;
        }

        /// <summary>
        /// Does nothing by default; IMessageHandler.OnMessage forwards here so a subclass can
        /// receive messages without implementing the interface itself.
        /// </summary>
        protected virtual void OnMessage(MessageType type, string message)
        { }

        protected virtual void OnProgress(ProgressData progressData)
        { }

        /// <summary>
        /// Switches are kept in a list, so the same name can be added twice, and each one is added
        /// as a parameter with no value.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.AddParameter(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            _switches.Add(name);
            return this;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same name is added twice; a null value is
        /// allowed.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.AddParameter(string name, object value)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            _parameters.Add(name, value);
            return this;
        }

        IPowerShellExecutor IPowerShellExecutor.EnableDebugOuput()
        {
            _enableWriteDebugOutput = true;
            return this;
        }

        IPowerShellExecutor IPowerShellExecutor.EnableVerboseOutput()
        {
            _enableWriteVerboseOutput = true;
            return this;
        }

        /// <summary>
        /// Only one proxy variable is held, so a later call replaces the earlier name and object.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.SetProxyVariable(string variableName, object proxyObject)
        {
            if (variableName == null)
                throw new ArgumentNullException(nameof(variableName));

            if (proxyObject == null)
                throw new ArgumentNullException(nameof(proxyObject));

            _proxyObject = proxyObject;
            _proxyVariableName = variableName;
            return this;
        }

        /// <summary>
        /// The value is only stored here; it is checked when the runspace is created, so an
        /// unsupported policy fails at Execute time.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.SetExecutionPolicy(ExecutionPolicy executionPolicy)
        {
            _executionPolicy = executionPolicy;
            return this;
        }

        IPowerShellExecutor IPowerShellExecutor.SetMessageOutput(MessageOutput outputType, bool printErrorCallStack)
        {
            _messageOutputType = outputType;
            _printErrorCallStack = printErrorCallStack;
            return this;
        }

        /// <summary>
        /// Changes only the output type and keeps the current call-stack setting, which defaults to
        /// true.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.SetMessageOutput(MessageOutput outputType)
        {
            _messageOutputType = outputType;
            return this;
        }

        /// <summary>
        /// The HashSet drops names that were already added, so each module is imported once.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.ImportModule(string moduleName)
        {
            _importModuleNames.Add(moduleName);
            return this;
        }

        /// <summary>
        /// The path is not checked here; at execution it is used only if the directory exists, and
        /// is otherwise skipped without an error.
        /// </summary>
        IPowerShellExecutor IPowerShellExecutor.SetWorkingDirectory(string path)
        {
            _workingDirectory = path;
            return this;
        }

        PowerShellResult<T> IPowerShellExecutor.Execute<T>()
        {
            return Execute<T>(true);
        }

        /// <summary>
        /// Skips casting entirely, so Result is null even when the script produced output.
        /// </summary>
        PowerShellResult<object> IPowerShellExecutor.Execute()
        {
            return Execute<object>(setScriptResult: false);
        }

        void IMessageHandler.OnMessage(MessageType type, string message)
        {
            OnMessage(type, message);
        }

        void IMessageHandler.OnProgress(ProgressData progressData)
        {
            OnProgress(progressData);
        }

        /// <summary>
        /// Creates a runspace without opening it, only to read the engine version, and disposes it
        /// right away.
        /// </summary>
        internal Version GetPowerShellVersion()
        {
            using (var runspace = RunspaceFactory.CreateRunspace())
            {
                return runspace.Version;
            }
        }

        /// <summary>
        /// Catch order matters: PowerShell runtime errors become PowerShellScriptException with the
        /// error record's message and the call stack not indented, existing PowerShellException
        /// instances pass through unchanged, and anything else is wrapped in PowerShellException.
        /// </summary>
        private PowerShellResult<T> Execute<T>(bool setScriptResult)
        {
            try
            {
                return ExecuteScript<T>(setScriptResult);
            }
            catch (RuntimeException error)
            {
                // PowerShell seems to wrap exceptions in a RuntimeException.
                // We will return the inner exception instead.

                string scriptStackTrace;
                var message = GetErrorMessage(error.ErrorRecord, false, out scriptStackTrace);

                // Uses the wrapped inner exception when there is one, and the RuntimeException
                // itself otherwise.
                throw new PowerShellScriptException(message, error.InnerException ?? error)
                {
                    ScriptFile = _scriptFile,
                    ScriptCallStack = scriptStackTrace
                };
            }
            catch (PowerShellException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new PowerShellException(Strings.ExecuteScriptError, exception)
                {
                    ScriptFile = _scriptFile,
                };
            }
        }

        private PowerShellResult<T> ExecuteScript<T>(bool setScriptResult)
        {
            var hostUserInterface = new PowerShellHostUserInterface(
                this,
                _messageOutputType);

            var host = new PowerShellHost(hostUserInterface);

            using (var runspace = CreateRunspace(host))
            {
                // The runspace must be open before its session state can take the proxy variable.
                runspace.Open();
                SetProxyObject(runspace);

                try
                {
                    using (var powerShell = System.Management.Automation.PowerShell.Create())
                    {
                        powerShell.Runspace = runspace;

                        // Preference assignments run as separate invocations on the same runspace,
                        // so the variables stay set when the main command runs later.
                        if (_enableWriteDebugOutput)
                            EnableWriteDebugOutput(powerShell, true);

                        if (_enableWriteVerboseOutput)
                            EnableWriteVerboseOutput(powerShell, true);

                        if (_workingDirectory != null && Directory.Exists(_workingDirectory))
                            SetWorkingDirectory(powerShell, _workingDirectory);

                        // Handlers are attached after the setup invocations, so only the main
                        // command and the exit-code query report through them.
                        WireUpMessageHandlers(hostUserInterface, powerShell);

                        // A file is invoked as a command by path (isScript false), and script text
                        // as a script block; a file wins when both are set.
                        var command = new Command(_scriptFile ?? _script, isScript: _scriptFile == null);
                        powerShell.Commands.AddCommand(command);
                        powerShell.AddParameters(_parameters);
                        // Switches are added after the named parameters, each with no value.
                        foreach (var switchName in _switches) powerShell.AddParameter(switchName);

                        var result = powerShell.Invoke();
                        var messageHandler = hostUserInterface.MessageHandler;
                        var scriptResult = setScriptResult ? CastResult<T>(result) : default(T);
                        // Errors and warnings are copied into arrays here, before the finally
                        // block flushes the message handler.
                        var errors = messageHandler.Errors.ToArray();
                        var warnings = messageHandler.Warnings.ToArray();
                        var exitCode = EvaluateExitCode(powerShell);
                        return new PowerShellResult<T>(
                            result: scriptResult,
                            exitCode: exitCode, 
                            errors: errors, 
                            warnings: warnings);
                    }
                }
                finally
                {
                    // Runs on both success and failure, so the message handler is flushed before
                    // the runspace closes.
                    hostUserInterface.MessageHandler.Flush();
                    runspace.Close();
                }
            }
        }

        private void SetProxyObject(Runspace runspace)
        {
            // Does nothing unless SetProxyVariable was called, which also guarantees the object is
            // not null.
            if (_proxyVariableName != null)
                runspace.SessionStateProxy.SetVariable(_proxyVariableName, _proxyObject);
        }

        private static void EnableWriteDebugOutput(System.Management.Automation.PowerShell powerShell, bool enable)
        {
            EnablePreference(powerShell, "$DebugPreference", enable);
        }

        private static void EnableWriteVerboseOutput(System.Management.Automation.PowerShell powerShell, bool enable)
        {
            EnablePreference(powerShell, "$VerbosePreference", enable);
        }

        /// <summary>
        /// Builds a line such as $VerbosePreference = "Continue" (or "SilentlyContinue" when enable
        /// is false), runs it at once, then clears the commands so that the next AddCommand starts
        /// a new pipeline instead of joining this one.
        /// </summary>
        private static void EnablePreference(System.Management.Automation.PowerShell powerShell, string preference, bool enable)
        {
            var value = enable ? "Continue" : "SilentlyContinue";
            powerShell.AddScript($"{preference} = \"{value}\"");
            powerShell.Invoke();
            powerShell.Commands.Clear();
        }

        private static void SetWorkingDirectory(System.Management.Automation.PowerShell powerShell, string workingDirectory)
        {
            // LiteralPath keeps wildcard characters such as [ or * in the path from being
            // expanded.
            powerShell.AddCommand("Set-Location").AddParameter("LiteralPath", workingDirectory);
            powerShell.Invoke();
            powerShell.Commands.Clear();
        }

        /// <summary>
        /// Starts from the default session state, imports modules only when some were requested,
        /// applies the execution policy, and binds the runspace to the custom host.
        /// </summary>
        private Runspace CreateRunspace(PSHost host)
        {
            var initialSessionState = InitialSessionState.CreateDefault();

            var moduleNames = _importModuleNames.ToArray();

            if (moduleNames.Any())
                initialSessionState.ImportPSModule(moduleNames);

            SetExecutionPolicy(initialSessionState, _executionPolicy);
            return RunspaceFactory.CreateRunspace(host, initialSessionState);
        }

        private void WireUpMessageHandlers(PowerShellHostUserInterface hostUserInterface, System.Management.Automation.PowerShell powerShell)
        {
            // DataAdded gives only an index, so the record is read back from the sending
            // collection; the error's call stack is indented by four spaces and dropped when call
            // stacks are turned off.
            powerShell.Streams.Error.DataAdded += (sender, args) =>
            {
                var record = GetRecord<ErrorRecord>(sender, args);

                string scriptCallStack;
                var message = GetErrorMessage(record, true, out scriptCallStack);

                hostUserInterface.MessageHandler.AddErrorMessage(message,
                    scriptCallStack: _printErrorCallStack ? scriptCallStack : null,
                    lineFinished: true);
            };

            powerShell.Streams.Progress.DataAdded += (sender, args) =>
            {
                var record = GetRecord<ProgressRecord>(sender, args);
                hostUserInterface.MessageHandler.NotifyProgress(GetProgressData(record));
            };
        }

        /// <summary>
        /// The main command is still in the pipeline, so commands are cleared first and
        /// $LASTEXITCODE is queried on the same runspace. One result of type int returns that
        /// value, so [5] gives 5. One null result gives 0. Anything else, such as a string "5" or
        /// an empty result, throws an InvalidCastException, which the catch below wraps in
        /// PowerShellResultException.
        /// </summary>
        private int EvaluateExitCode(System.Management.Automation.PowerShell powerShell)
        {
            try
            {
                powerShell.Commands.Clear();
                powerShell.AddScript("$LASTEXITCODE");

                var result = powerShell.Invoke();

                if (result.Count == 1)
                {
                    var value = result[0]?.BaseObject;

                    if (value is int)
                        return (int) value;

                    if (value == null)
                        return 0;
                }

                throw new InvalidCastException(string.Format(Strings.ResultInvalidCast, typeof(int).Name));
            }
            catch (Exception ex)
            {
                throw new PowerShellResultException(Strings.GetExitCodeError, ex)
                {
                    ScriptFile = _scriptFile
                };
            }
        }

        /// <summary>
        /// T of object is handled as IEnumerable&lt;object&gt;, which yields a lazy sequence of
        /// base objects. A T that is exactly IEnumerable&lt;X&gt; goes to a
        /// CollectionCaster&lt;X&gt; built through reflection. Any other T needs at most one result
        /// whose base object is a T: int with output [7] gives 7, two outputs throw, and an empty
        /// output also throws, because null is never "is T", even for reference types.
        /// </summary>
        private T CastResult<T>(Collection<PSObject> result)
        {
            if (typeof(T) == typeof(object))
                return (T) (object) CastResult<IEnumerable<object>>(result);

            try
            {
                var collectionType = GetCollectionElementType(typeof(T));

                if (collectionType != null)
                    return (T)((ICollectionCaster)Activator.CreateInstance(typeof(CollectionCaster<>).MakeGenericType(collectionType))).Cast(result);

                if (result.Count <= 1)
                {
                    var value = result.FirstOrDefault()?.BaseObject;

                    if (value is T)
                        return (T) value;
                }

                throw new InvalidCastException(
                    string.Format(Strings.ResultInvalidCast, typeof(T).Name));
            }
            catch (Exception ex)
            {
                throw new PowerShellResultException(Strings.CastResultError, ex)
                {
                    ScriptFile = _scriptFile
                };
            }
        }

        /// <summary>
        /// Matches only the exact IEnumerable&lt;&gt; definition: IEnumerable&lt;string&gt; gives
        /// string, while List&lt;string&gt; and string[] give null and so fall through to the
        /// single-value cast.
        /// </summary>
        private static Type GetCollectionElementType(Type type)
        {
            if (type.IsGenericType && typeof(IEnumerable<>) == type.GetGenericTypeDefinition())
                return type.GetGenericArguments().FirstOrDefault();

            return null;
        }

        /// <summary>
        /// The event sender is the stream's PSDataCollection, and args.Index is the position of the
        /// record just added.
        /// </summary>
        private T GetRecord<T>(object sender, DataAddedEventArgs args)
        {
            var collection = (PSDataCollection<T>)sender;
            return collection[args.Index];
        }

        /// <summary>
        /// ProgressRecord uses -1 for an unknown percentage or remaining time, and those become
        /// null here; any other value, including 0, is kept.
        /// </summary>
        private ProgressData GetProgressData(ProgressRecord record) =>
            new ProgressData(
                record.ActivityId,
                record.Activity, 
                record.CurrentOperation, 
                record.PercentComplete == -1 ? (int?)null : record.PercentComplete,
                record.SecondsRemaining == -1 ? (int?) null : record.SecondsRemaining,
                record.StatusDescription,
                record.RecordType.ToProgressRecordType());

        private string GetErrorMessage(ErrorRecord record, bool indentCallStack, out string scriptCallStack)
        {
            var message = record.Exception.Message;

            var scriptOutput = GetScriptStackTrace(record);

            scriptCallStack = indentCallStack && scriptOutput != null
                ? Indent(scriptOutput, 4)
                : scriptOutput;

            scriptCallStack = scriptCallStack?.Replace("at <ScriptBlock>, ", "at ");

            return message;
        }

        /// <summary>
        /// Carriage returns are removed before splitting on line feeds, so both line-ending styles
        /// work; "a\r\nb" with size 4 becomes "    a" and "    b" joined by Environment.NewLine.
        /// </summary>
        private static string Indent(string text, int indentSize)
        {
            var indent = new string(' ', indentSize);
            var newLine = text.Replace("\r", "").Split('\n');
            var indented = newLine.Select(x => indent + x);
            return string.Join(Environment.NewLine, indented.ToArray());
        }

        /// <summary>
        /// Null leaves the default session state unchanged. Bypass installs a plain
        /// AuthorizationManager with a fixed shell id in place of the default policy check. Any
        /// other policy throws, and Execute turns that into a PowerShellException.
        /// </summary>
        private static void SetExecutionPolicy(InitialSessionState initialSessionState,
            ExecutionPolicy? executionPolicy)
        {
            if (!executionPolicy.HasValue)
                return;

            switch (executionPolicy.Value)
            {
                case ExecutionPolicy.Bypass:
                    initialSessionState.AuthorizationManager = new AuthorizationManager("PowerShell.Executor.Shell");
                    break;

                default:
                    throw new InvalidOperationException(Strings.OnlyBypassExecutionPolicyIsSupported);
            }
        }

        private static string GetScriptStackTrace(ErrorRecord record)
        {
            return GetScriptStackTraceForNet20Runtime(record);
        }

        private static string GetScriptStackTraceForNet20Runtime(ErrorRecord errorRecord)
        {
            if (_scriptStackTraceMethod == null)
            {
                var property = typeof(ErrorRecord).GetProperty("ScriptStackTrace");

                if (property != null)
                    _scriptStackTraceMethod = (Func<ErrorRecord, string>)Delegate.CreateDelegate(typeof(Func<ErrorRecord, string>), property.GetGetMethod());
                else
                {
                    // Create a compatible method for the time being...
                    _scriptStackTraceMethod = (rec) => $"at {rec.InvocationInfo.ScriptName}: line {rec.InvocationInfo.ScriptLineNumber}";
                }
            }

            return _scriptStackTraceMethod(errorRecord);
        }
    }
}
