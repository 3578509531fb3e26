/*
 * A minimal PSHost that lets a runspace run scripts without a console. It captures the creating
 * thread's cultures, exposes the supplied user interface, and records any exit code a script
 * requests through SetShouldExit. Nested prompts are not supported and throw.
 */
using System;
using System.Globalization;
using System.Management.Automation.Host;
using System.Threading;

namespace Eldatix.CD.PowerShell
{
    internal class PowerShellHost: PSHost
    {
        public PowerShellHost(PowerShellHostUserInterface hostUserInterface)
        {
            ExitCode = 0;
            InstanceId = Guid.NewGuid();
            Version = new Version(1, 0, 0, 0);
            // The cultures are captured once at construction, so later culture changes on the
            // thread do not reach scripts.
            CurrentCulture = Thread.CurrentThread.CurrentCulture;
            CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            UI = hostUserInterface;
        }

        public int ExitCode { get; private set; }

        public override CultureInfo CurrentCulture { get; }

        public override CultureInfo CurrentUICulture { get; }

        public override Guid InstanceId { get; }

        public override string Name => "PowerShellExecutor";

        public override PSHostUserInterface UI { get; }

        public override Version Version { get; }

        public override void EnterNestedPrompt()
            => throw this.CreateNotImplementedException(nameof(EnterNestedPrompt));

        public override void ExitNestedPrompt()
            => throw this.CreateNotImplementedException(nameof(ExitNestedPrompt));
            
        public override void NotifyBeginApplication() {}

        public override void NotifyEndApplication() {}

        /// <summary>
        /// ExitCode keeps the last value passed here and stays 0 if no script asks to exit.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
            ExitCode = exitCode;
        }
    }
}
