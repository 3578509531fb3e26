/*
 * Runs the module scripts of one ScriptType across several module folders through PowerShell. The
 * public Execute loads each folder's manifest and collects the matching entry points in
 * ExecutionOrder. It runs each host's program with the host's own arguments plus the extra ones,
 * and stops at the first exit code the check callback rejects. All runs must return the same exit
 * code; that code is returned, or 0 when nothing ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eldatix.CD.PowerShell;
using Eldatix.CD.PowerShell.Cmdlets;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public class ModuleScriptExecutor
    {
        private readonly Func<PowerShellExecutor> _powerShellExecutorFactory;
        /// <summary>
        /// Returns true for an accepted exit code. False aborts the whole run with a
        /// PowerShellException.
        /// </summary>
        private readonly Func<int, bool> _checkResultAction;
        private readonly Action<string> _logBeginExection;
        private readonly Action<string> _logEndExecution;

        public ModuleScriptExecutor(Func<PowerShellExecutor> powerShellExecutorFactory, Func<int, bool> checkResultAction, Action<string> logBeginExection, Action<string> logEndExecution)
        {
            _powerShellExecutorFactory = powerShellExecutorFactory;
            _checkResultAction = checkResultAction;
            _logBeginExection = logBeginExection;
            _logEndExecution = logEndExecution;
        }

        public int Execute(string[] moduleDirectories, ScriptType scriptType, IArgument[] additionalArguments)
        {
            // Folders without a manifest are skipped, and so are entry points without an ExeHost.
            // OrderBy is stable, so entry points with equal timestamps keep their folder order and
            // then their manifest order.
            var libraryFiles = moduleDirectories.Select(ManifestFactory.FromDirectory)
                .Where(x => x?.EntryPoints != null)
                .SelectMany(x => x.EntryPoints)
                .Where(x => x != null && x.Type == scriptType)
                .OrderBy(x => x.ExecutionOrder)
                .Select(x => x.ExeHost)
                .Where(x => x != null)
                .ToList();

            var results = new List<int>();
            foreach (var libraryFile in libraryFiles)
            {
                // The host's EntryPoint and Manifest back-references, set during deserialization,
                // lead to Manifest.Directory. That is the PackageRoot folder, so Program resolves
                // relative to PackageRoot.
                var result = Execute(libraryFile.EntryPoint.Manifest.Directory, libraryFile, additionalArguments);
                if (!_checkResultAction(result))
                {
                    // The parent of PackageRoot is the module folder, which is reported in the
                    // error message.
                    var moduleDirectory = Path.GetDirectoryName(libraryFile.EntryPoint.Manifest.Directory);
                    throw new PowerShellException($"Processing of {scriptType} script failed. Module: '{moduleDirectory}', exit-code: {result}");
                }

                results.Add(result);
            }

            // Results [0, 0, 1], all accepted by the check, give the distinct codes {0, 1}, so the
            // method throws with "(0, 1)". An empty list makes FirstOrDefault return 0.
            var detectedReturnCodes = results.Distinct().Select(x => x).ToArray();
            if (detectedReturnCodes.Length > 1)
            {
                var ctxt = string.Join(", ", detectedReturnCodes);
                throw new PowerShellException($"Inconsistency in PowerShell exit codes: ({ctxt})");
            }

            return detectedReturnCodes.FirstOrDefault();
        }

        private int Execute(string moduleDirectory, IExecutionHost executionHost, params IArgument[] additionalArguments)
        {
            // Program is relative to moduleDirectory. An absolute Program makes Path.Combine
            // return Program unchanged.
            var scriptFile = Path.Combine(moduleDirectory, executionHost.Program);

            if (scriptFile == null) throw new ArgumentNullException(nameof(scriptFile));
            if (!File.Exists(scriptFile))
            {
                throw new FileNotFoundException("Script file not found", scriptFile);
            }

            // The host's arguments come first. Union drops duplicates only by object identity,
            // because Argument does not override Equals, so an extra argument with the same name
            // as a manifest argument is still added.
            var arguments = executionHost.Arguments.Union(additionalArguments).ToList();
            // For moduleDirectory "X\ModA\PackageRoot", the module part of the message is "ModA".
            var msg = $"module: {Path.GetFileName(Path.GetDirectoryName(moduleDirectory))}, script: {Path.GetFileName(scriptFile)} " + string.Join(" ", arguments.Select(x => $"-{x.Name} \"{x.Value}\""));

            _logBeginExection(msg);

            var runner = _powerShellExecutorFactory().UseFile(scriptFile);
            foreach (var arg in arguments)
            {
                // An argument with a null value is passed by its bare Name only, with no value.
                // Arguments with a value are passed as name and value.
                if (arg.Value == null)
                {
                    runner.AddParameter(arg.Name);
                }
                else
                {
                    runner.AddParameter(arg.Name, arg.Value);
                }
            }

            // The Cmdlets module is imported from the folder holding this assembly. A null
            // ModuleName makes the path the folder itself.
            var executingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var workingDirectory = Path.GetDirectoryName(scriptFile);

            var result = runner
                .SetMessageOutput(MessageOutput.CompleteLines, true)
                .SetExecutionPolicy(PowerShell.ExecutionPolicy.Bypass)
                .ImportModule(Path.Combine(executingAssemblyDirectory, Cmdlets.ModuleName ?? ""))
                .SetWorkingDirectory(workingDirectory)
                .EnableDebugOuput()
                .EnableVerboseOutput()
                .Execute();

            // Any error record fails the run, even when the exit code would pass the check. The
            // exception carries the script path.
            if (result.Errors.Any())
            {
                var msgEx = "An error occured while executing module script:" + Environment.NewLine
                                    + string.Join(Environment.NewLine, result.Errors.Select(x => " - " + x));

                var ex = new PowerShellScriptException(msgEx) { ScriptFile = scriptFile };

                throw ex;
            }

            return result.ExitCode;
        }

        /// <summary>
        /// Builds an argument with a "-" prefix, for use as one of the additional arguments. It has
        /// no ExecutionHost until it is added to a host's collection.
        /// </summary>
        public static IArgument CreateArgument(string name, object value)
        {
            return new Argument { Name = name, PrefixedName = "-" + name, Value = value };
        }
    }
}
