/*
 * Runs an external program through a fluent builder. Start records the executable and whether
 * paths are checked, and the With methods store further settings in fields. ExecuteNoWait or
 * Execute then build a ProcessStartInfo from those fields and launch it. In the NotElevated mode
 * the program is not started directly: a temporary shortcut is built and opened through
 * explorer.exe, the call waits for that launcher, and the shortcut file is then deleted. Settings
 * remain in the fields across executions on the same instance.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Eldatix.CD.SystemTools
{
    public class ProcessExecuter : ProcessExecuter.IProcessExecuter
    {
        private string _exeFilename;
        private string _arguments;
        private string _workingDirectory;
        private ElevationMode _elevationMode;
        private string _tempDirectory;
        private bool _hiddenWindow;
        private bool _pathChecking;

        private string _tempShortcutFile;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// The public constructor always uses the shared FileSystem.Default instance.
        /// </summary>
        public ProcessExecuter() : this(FileSystem.Default)
        {
        }

        private ProcessExecuter(IFileSystem fileSystem)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }

            _fileSystem = fileSystem;
            _elevationMode = ElevationMode.AsInvoker;
        }

        /// <summary>
        /// Returns the interface so that the explicitly implemented With and Execute methods become
        /// reachable in the chain.
        /// </summary>
        public IProcessExecuter Start(string exeFilename, bool pathChecking = true)
        {
            _exeFilename = exeFilename;
            _pathChecking = pathChecking;
            return this;
        }

        IProcessExecuter IProcessExecuter.WithArguments(string arguments)
        {
            _arguments = arguments;
            return this;
        }

        IProcessExecuter IProcessExecuter.WithWorkingDirectory(string workingDirectory)
        {
            _workingDirectory = workingDirectory;
            return this;
        }

        /// <summary>
        /// tempDirectory is only read in the NotElevated mode, as the folder for the temporary
        /// shortcut.
        /// </summary>
        IProcessExecuter IProcessExecuter.WithElevationMode(ElevationMode mode, string tempDirectory)
        {
            _elevationMode = mode;
            _tempDirectory = tempDirectory;
            return this;
        }

        IProcessExecuter IProcessExecuter.WithHiddenWindow()
        {
            _hiddenWindow = true;
            return this;
        }

        Process IProcessExecuter.ExecuteNoWait()
        {
            return Execute();
        }

        Process IProcessExecuter.Execute(int waitInMilliseconds)
        {
            return Execute(waitInMilliseconds);
        }

        /// <summary>
        /// A null waitInMs returns without waiting, but a NotElevated run still waits, with -1
        /// meaning no timeout. As a result, the finally block deletes the shortcut only after the
        /// launcher exits or the wait ends.
        /// </summary>
        private Process Execute(int? waitInMs = null)
        {
            // Reset so that a shortcut path left from an earlier run on this instance is neither
            // deleted again nor taken as a reason to wait.
            _tempShortcutFile = null;
            try
            {
                var process = Process.Start(CreateProcessStartInfo());
                if (waitInMs != null || _tempShortcutFile != null)
                {
                    // The null check covers a null result from Process.Start. For example,
                    // Execute(5000) waits up to five seconds, while ExecuteNoWait in NotElevated
                    // mode waits without limit.
                    process?.WaitForExit(waitInMs ?? -1);
                }
                return process;
            }
            finally 
            {
                // This runs even when Process.Start throws, so a shortcut that was already created
                // is still removed.
                if (_tempShortcutFile != null)
                {
                    _fileSystem.DeleteFile(_tempShortcutFile);
                }
            }
        }

        private ProcessStartInfo CreateProcessStartInfo()
        {
            // With pathChecking false, neither the executable nor the working directory is checked
            // before launch.
            if (_pathChecking && !_fileSystem.ExistsFile(_exeFilename))
            {
                throw new FileNotFoundException($"'{_exeFilename}' does not exists");
            }

            if (_pathChecking && _workingDirectory != null && !_fileSystem.ExistsDirectory(_workingDirectory))
            {
                throw new DirectoryNotFoundException($"'{_workingDirectory}' does not exists");
            }

            var startInfo = new ProcessStartInfo();

            if (_elevationMode == ElevationMode.NotElevated)
            {
                // In this mode the arguments and working directory go into the shortcut instead of
                // startInfo, and explorer.exe receives the shortcut path as its only argument.
                _tempShortcutFile = CreateShortcutForDeelevation(_exeFilename, _arguments, _workingDirectory, _tempDirectory);
                startInfo.FileName = "explorer.exe";
                startInfo.Arguments = _tempShortcutFile;
            }
            else
            {
                startInfo.FileName = _exeFilename;
                startInfo.Arguments = _arguments;
                if (_workingDirectory != null)
                {
                    startInfo.WorkingDirectory = _workingDirectory;
                }
                if (_elevationMode == ElevationMode.Elevated)
                {
                    // The runas verb takes effect only with UseShellExecute, which is set to true
                    // for Elevated below.
                    startInfo.Verb = "runas";
                }
            }
            if (_hiddenWindow)
            {
                startInfo.CreateNoWindow = true;
            }

            // Every other mode uses UseShellExecute false, so Process.Start launches the file
            // directly.
            startInfo.UseShellExecute = _elevationMode == ElevationMode.Elevated;
            return startInfo;
        }

        private string CreateShortcutForDeelevation(string exeFilename, string arguments, string workingDirectory, string tempDirectory)
        {
            string CurrentUserTempLink()
            {
                var currentUserTempDir = _fileSystem.GetTempDirectory();
                var tempFile = _fileSystem.GetTempFile(currentUserTempDir, null);
                return CreateLink(currentUserTempDir, tempFile);
            }

            string CreateLink(string folder, string linkFileName)
            {
                return new ShortcutBuilder(_fileSystem)
                    .CreateLinkFor(exeFilename)
                    .WithArguments(arguments)
                    .WithWorkingDirectory(workingDirectory)
                    .WithLinkFolder(folder)
                    .WithLinkName(linkFileName)
                    .Build();
            }

            // A null or empty tempDirectory falls back to the user temp folder from
            // GetTempDirectory.
            if (String.IsNullOrEmpty(tempDirectory))
            {
                // current user temp directory
                return CurrentUserTempLink();
            }
            try
            {
                // Any failure while creating the folder or building the shortcut there falls back
                // to the user temp folder. A failure in that fallback propagates to the caller.
                Directory.CreateDirectory(tempDirectory);
                var tempFile = _fileSystem.GetTempFile(tempDirectory, null);
                return CreateLink(tempDirectory, tempFile);
            }
            catch
            {
                return CurrentUserTempLink();
            }
        }

        public interface IProcessExecuter
        {
            IProcessExecuter WithArguments(string arguments);
            IProcessExecuter WithWorkingDirectory(string arguments);
            IProcessExecuter WithElevationMode(ElevationMode mode, string tempDirectory = null);
            IProcessExecuter WithHiddenWindow();
            Process ExecuteNoWait();
            Process Execute(int waitInMilliseconds = -1);
        }
    }
}
