using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Eldatix.AP.SingleInstanceApplication;
using Xunit;

namespace AP.Tests
{
    public class SingleInstanceTests
    {
        [Fact]
        public async Task Second_start_forwards_its_arguments_to_the_first_and_exits()
        {
            var name = "AP.Tests-" + Guid.NewGuid().ToString("N");
            var received = new TaskCompletionSource<string[]>();
            var first = new SecondInstanceProgram.App(name, args => received.TrySetResult(args));

            var second = Process.Start(new ProcessStartInfo(new Uri(typeof(SecondInstanceProgram).Assembly.CodeBase).LocalPath, name + " alpha beta")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            var errors = second.StandardError.ReadToEndAsync();
            Assert.True(second.WaitForExit(30000));
            Assert.True(second.ExitCode == 0, await errors);

            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            Assert.Equal(new[] { name, "alpha", "beta" }, await received.Task);
            GC.KeepAlive(first);
        }
    }

    /// <summary>
    /// Started by the single-instance test as the second instance: it forwards its arguments and exits.
    /// </summary>
    public static class SecondInstanceProgram
    {
        public static void Main(string[] args)
        {
            new App(args[0], null);
        }

        public sealed class App : SingleInstanceConsoleApplication
        {
            private readonly Action<string[]> _onNextInstance;

            public App(string name, Action<string[]> onNextInstance)
                : base(name, SingleAppInstanceMode.UserWide)
            {
                _onNextInstance = onNextInstance;
            }

            protected override void OnStartupNextInstance(SingletonApplication singletonApplication, string[] args)
            {
                _onNextInstance?.Invoke(args);
            }
        }
    }
}
