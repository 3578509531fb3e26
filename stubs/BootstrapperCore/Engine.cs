// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
using System;
using System.Collections.Generic;

namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    /// <summary>
    /// The bundle engine as the bootstrapper application sees it. The real engine (Burn) detects,
    /// plans and applies the bundle's packages; here each phase completes at once with success
    /// and nothing is installed. Log writes to the console; Quit sets the process exit code.
    /// </summary>
    public sealed class Engine
    {
        private readonly BootstrapperApplication _application;

        internal Engine(BootstrapperApplication application)
        {
            _application = application;
        }

        public Variables<string> StringVariables { get; } = new Variables<string>();

        public void Detect()
        {
            _application.OnDetectComplete(new DetectCompleteEventArgs(0));
        }

        public void Plan(LaunchAction action)
        {
            _application.OnPlanComplete(new PlanCompleteEventArgs(0));
        }

        public void Apply(IntPtr hwndParent)
        {
            _application.OnApplyComplete(new ApplyCompleteEventArgs(0));
        }

        public void Log(LogLevel level, string message)
        {
            Console.WriteLine($"{level}: {message}");
        }

        public void Quit(int exitCode)
        {
            Environment.ExitCode = exitCode;
        }

        /// <summary>
        /// Named engine variables. Reading a variable that is not set throws, as in the engine.
        /// </summary>
        public sealed class Variables<T>
        {
            private readonly Dictionary<string, T> _values = new Dictionary<string, T>();

            public T this[string name]
            {
                get
                {
                    if (!_values.TryGetValue(name, out var value))
                    {
                        throw new Exception($"Engine variable '{name}' is not set.");
                    }

                    return value;
                }
                set { _values[name] = value; }
            }

            public bool Contains(string name)
            {
                return _values.ContainsKey(name);
            }
        }
    }
}
