using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xunit;

namespace AP.Tests
{
    public class SingleInstanceChannelNameTests
    {
        [Fact]
        public void Second_start_of_an_app_with_a_long_name_forwards_its_arguments()
        {
            // As long as the name an app started from a deep folder gets (the folder joins the name)
            var name = "AP.Tests-" + new string('x', 100) + Guid.NewGuid().ToString("N");
            // Its own domain: a process holds one IPC server channel under Mono, the other single-instance test's
            var domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var first = (FirstInstance)domain.CreateInstanceAndUnwrap(typeof(FirstInstance).Assembly.FullName, typeof(FirstInstance).FullName);
                first.Start(name);

                var second = Process.Start(new ProcessStartInfo(new Uri(typeof(SecondInstanceProgram).Assembly.CodeBase).LocalPath, name + " alpha")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                });
                var errors = second.StandardError.ReadToEndAsync();
                Assert.True(second.WaitForExit(30000));
                Assert.True(second.ExitCode == 0, errors.Result);
                Assert.Equal(new[] { name, "alpha" }, first.Received(10000));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private sealed class FirstInstance : MarshalByRefObject
        {
            private readonly TaskCompletionSource<string[]> _received = new TaskCompletionSource<string[]>();
            private SecondInstanceProgram.App _app;

            public void Start(string name) => _app = new SecondInstanceProgram.App(name, args => _received.TrySetResult(args));

            public string[] Received(int timeout) => _received.Task.Wait(timeout) ? _received.Task.Result : null;
        }
    }
}
