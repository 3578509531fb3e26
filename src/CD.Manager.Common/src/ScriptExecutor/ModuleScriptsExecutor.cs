/*
 * Prepares a set of deployed modules and runs one type of module script across them through
 * PowerShell, logging each stage to CommonEventSource. The constructor resolves each module's run
 * directory, either its deploy location or a copy of its PackageRoot under a fresh temp folder,
 * and stores the directories, script type and extra arguments. Execute hands these to
 * ModuleScriptExecutor with a PowerShell executor factory, the result checker and logging
 * callbacks, and returns its result. A custom result checker must be set before Execute, and after
 * a temp-folder run the copies are deleted.
 */
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.PowerShell;
using System;
using System.Linq;
using System.IO;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.Logging;
using ModuleEntry = Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor.ModuleEntry;

namespace Eldatix.CD.Manager.Common.ScriptExecutor
{
    public class ModuleScriptsExecutor
    {
        private readonly bool _runInTempDir;
        private string _tempFolder;
        private string[] _moduleDirectories;
        private const string PackageRoot = "PackageRoot";
        private ScriptType _scriptType;
        private IArgument[] _additionalArguments;
        private Func<int, bool> _checkResultAction;

        /// <summary>
        /// Name and DeployPath come from the caller; RunPath is filled in by the executor's
        /// constructor, which writes it onto the caller's own entry objects.
        /// </summary>
        public class ModuleEntry
        {
            public ModuleEntry(string name, string deployPath)
            {
                Name = name;
                DeployPath = deployPath;
            }

            public string Name { get; }
            public string DeployPath { get; }
            internal string RunPath { get; set; }
        }

        public const int SuccessExitCode = 0;

        /// <summary>
        /// Any exception during setup is logged as an Error event and rethrown unchanged. A null or
        /// empty module list is allowed and leaves no directories to run.
        /// </summary>
        public ModuleScriptsExecutor(bool runInTempDir, ScriptType scriptType, IArgument[] additionalArguments,
            params ModuleEntry[] modules)
        {
            CommonEventSource.Log.InitializingInstallPs(runInTempDir, scriptType.ToString(),
                string.Join(";", (modules ?? new ModuleEntry[0]).Select(x => x.Name)));
            try
            {
                SetDefaultResultChecker();
                if (modules != null && modules.Any())
                {
                    // Runs for any non-empty module list, independent of runInTempDir.
                    CreateTempFolder();

                    foreach (var module in modules)
                    {
                        if(runInTempDir)
                        {
                            // Calls CopyDirectory with overwrite off for
                            // <DeployPath>\<Name>\PackageRoot. Example: temp folder C:\Temp\<guid>
                            // and module A give run path C:\Temp\<guid>\A.
                            CopyModuleDataToTempFolder(module.Name, module.DeployPath);
                            module.RunPath = Path.Combine(_tempFolder, module.Name);
                        }
                        else
                        {
                            module.RunPath = Path.Combine(module.DeployPath, module.Name);
                        }
                    }

                    _runInTempDir = runInTempDir;
                    // The order of the directories follows the order of the modules passed in.
                    _moduleDirectories = modules.Select(x => x.RunPath).ToArray();
                    _additionalArguments = additionalArguments;
                    _scriptType = scriptType;
                }
                else
                {
                    _runInTempDir = runInTempDir;
                    _moduleDirectories = new string[0];
                    _additionalArguments = additionalArguments;
                    _scriptType = scriptType;
                }
                CommonEventSource.Log.InstallPsInitilized();
            }
            catch (Exception ex)
            {
                CommonEventSource.Log.Error(ex.ToString());
                throw;
            }
        }

        public int Execute()
        {
            return ExecuteInternal();
        }

        /// <summary>
        /// Replaces the default check, which treats only exit code 0 as success; for example, a
        /// checker returning code &lt;= 1 would also accept exit code 1. It must be called before
        /// Execute, since ExecuteInternal reads the field when building the runner.
        /// </summary>
        public void SetCustomResultChecker(Func<int, bool> resultCheckAction)
        {
            if(resultCheckAction == null)
            {
                throw new ArgumentNullException(nameof(resultCheckAction));
            }

            _checkResultAction = resultCheckAction;
        }

        private void SetDefaultResultChecker()
        {
            _checkResultAction = (exitCode) => exitCode == SuccessExitCode;
        }

        private int ExecuteInternal()
        {
            try
            {
                Action<string> beforeDelegate = (msg) =>
                {
                    CommonEventSource.Log.ExecutingInstallPs(msg);
                };

                Action<string> afterDelegate = (msg) =>
                {
                    CommonEventSource.Log.InstallPsExecuted(msg);
                };

                // Factory for the PowerShell executor; each invocation returns a new PSExecutor,
                // so output routing always goes through the handlers below.
                CD.PowerShell.PowerShellExecutor factory() =>
                    new PSExecutor();

                var moduleScriptExecutor = new ModuleScriptExecutor(factory, _checkResultAction,
                    beforeDelegate, afterDelegate);
                return moduleScriptExecutor.Execute(_moduleDirectories, _scriptType, _additionalArguments);
            }
            catch (PowerShellScriptException ex)
            {
                // Script failures are logged twice, first the message and then the script call
                // stack, both as ExternalPsScriptError, before rethrowing; this catch comes first,
                // so these exceptions skip the generic Error event.
                CommonEventSource.Log.ExternalPsScriptError(ex.Message);
                CommonEventSource.Log.ExternalPsScriptError(ex.ScriptCallStack);
                throw;
            }
            catch (Exception ex)
            {
                CommonEventSource.Log.Error(ex.ToString());
                throw;
            }
            finally
            {
                // Runs whether the script succeeded or threw, so the temp copies are removed after
                // every Execute when running from temp.
                if (_runInTempDir)
                {
                    DeleteTempFolder();
                }
            }
        }

        private void CreateTempFolder()
        {
            // A GUID-named folder under the system temp path keeps concurrent executors from
            // sharing a directory.
            _tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            CommonEventSource.Log.InstallPsCreatingTemp(_tempFolder);
            DirectoryHelper.EnsureDirectoryExists(_tempFolder, true);
        }

        private void DeleteTempFolder()
        {
            CommonEventSource.Log.InstallPsDeletingTemp(_tempFolder);
            // With no modules _tempFolder stays null, and Directory.Exists returns false for null,
            // so nothing is deleted.
            if (Directory.Exists(_tempFolder))
            {
                DirectoryHelper.DeleteDirectory(_tempFolder);
            }
        }

        /// <summary>
        /// Copies &lt;rootModulesFolder&gt;\&lt;module&gt;\PackageRoot to the same relative path
        /// under the temp folder and returns the target path.
        /// </summary>
        private string CopyModuleDataToTempFolder(string module, string rootModulesFolder)
        {
            var sourcePath = Path.Combine(rootModulesFolder, module, PackageRoot);
            var targetPath = Path.Combine(_tempFolder, module, PackageRoot);
            CommonEventSource.Log.InstallPsCopingToTemp(sourcePath, targetPath);
            DirectoryHelper.CopyDirectory(sourcePath, targetPath);
            return targetPath;
        }

        #region PS Executor Class

        /// <summary>
        /// Routes PowerShell messages: the Error type goes to standard error and event 1046, every
        /// other type to standard output and event 1047; null messages are dropped.
        /// </summary>
        private class PSExecutor : CD.PowerShell.PowerShellExecutor
        {
            protected override void OnMessage(MessageType type, string message)
            {
                if (type == MessageType.Error)
                {
                    OnErrorDataReceived(message);
                }
                else
                {
                    OnOutputDataReceived(message);
                }
            }

            private void OnErrorDataReceived(string msg)
            {
                if (msg == null)
                {
                    return;
                }
                Console.Error.WriteLine(msg);
                CommonEventSource.Log.ExternalPsScriptError(msg);
            }

            private void OnOutputDataReceived(string msg)
            {
                if (msg == null)
                {
                    return;
                }
                Console.Out.WriteLine(msg);
                CommonEventSource.Log.ExternalPsScriptOthers(msg);
            }
        }

        #endregion
    }

    /// <summary>
    /// Exception type internal to this assembly, with the standard constructor set including the
    /// serialization one.
    /// </summary>
    internal class ModuleScriptsExecutorException : Exception
    {
        public ModuleScriptsExecutorException()
        {
        }

        public ModuleScriptsExecutorException(string message) : base(message)
        {
        }

        public ModuleScriptsExecutorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ModuleScriptsExecutorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
