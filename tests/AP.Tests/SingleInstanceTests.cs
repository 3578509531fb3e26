using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Eldatix.AP.SingleInstanceApplication;
using Xunit;

namespace AP.Tests
{
    public class SingleInstanceTests
    {
        [Fact]
        public void Second_start_forwards_its_arguments_to_the_first_and_exits()
        {
            AssertSecondStartForwards("AP.Tests-" + Guid.NewGuid().ToString("N"), "alpha", "beta");
        }

        [Fact]
        public void Restart_hands_an_argument_with_a_space_on_whole()
        {
            var name = "AP.Tests-" + Guid.NewGuid().ToString("N");
            var output = Path.Combine(Path.GetTempPath(), name + ".txt");
            using (var first = Process.Start(new ProcessStartInfo(new Uri(typeof(SecondInstanceProgram).Assembly.CodeBase).LocalPath, name + " --restart") { UseShellExecute = false }))
            {
                Assert.True(first.WaitForExit(30000));
            }

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!File.Exists(output) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }

            Thread.Sleep(200);
            Assert.Equal(new[] { "C:\\Program Files\\CD", "a\"b" }, File.ReadAllLines(output));
            File.Delete(output);
        }

        /// <summary>
        /// Both instances run as processes of their own, so that no IPC channel listens in the test host when it exits.
        /// </summary>
        internal static void AssertSecondStartForwards(string name, params string[] arguments)
        {
            using (var first = Start(name, true))
            {
                Assert.Equal("ready", first.StandardOutput.ReadLine());
                using (var second = Start(name + " " + string.Join(" ", arguments), false))
                {
                    var errors = second.StandardError.ReadToEndAsync();
                    Assert.True(second.WaitForExit(30000));
                    Assert.True(second.ExitCode == 0, errors.Result);
                }

                first.StandardInput.WriteLine();
                Assert.Equal(string.Join(" ", new[] { name }.Concat(arguments)), first.StandardOutput.ReadLine());
                Assert.True(first.WaitForExit(30000));
            }
        }

        private static Process Start(string arguments, bool first)
        {
            return Process.Start(new ProcessStartInfo(new Uri(typeof(SecondInstanceProgram).Assembly.CodeBase).LocalPath, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = first,
                RedirectStandardOutput = first,
                RedirectStandardError = !first,
            });
        }
    }

    /// <summary>
    /// Started by the single-instance tests as each instance. The second forwards its arguments and exits; the first says
    /// it is ready, and once told, prints what the second forwarded and exits.
    /// </summary>
    public static class SecondInstanceProgram
    {
        public static void Main(string[] args)
        {
            if (args.Length > 1 && args[1] == "--restarted")
            {
                File.WriteAllLines(Path.Combine(Path.GetTempPath(), args[0] + ".txt"), args.Skip(2));
                return;
            }

            var app = new App(args[0]);
            if (args.Length > 1 && args[1] == "--restart")
            {
                app.Singleton.Restart(new[] { args[0], "--restarted", "C:\\Program Files\\CD", "a\"b" }, 0);
            }

            Console.WriteLine("ready");
            Console.ReadLine();
            Console.WriteLine(string.Join(" ", app.Received ?? new string[0]));
            app.Singleton.Exit(0);
        }

        private sealed class App : SingleInstanceConsoleApplication
        {
            public App(string name)
                : base(name, SingleAppInstanceMode.UserWide)
            {
            }

            public SingletonApplication Singleton { get; private set; }

            public string[] Received { get; private set; }

            protected override void OnStartupFirstInstance(SingletonApplication singletonApplication, string[] args)
            {
                Singleton = singletonApplication;
            }

            protected override void OnStartupNextInstance(SingletonApplication singletonApplication, string[] args)
            {
                Received = args;
            }
        }
    }
}
