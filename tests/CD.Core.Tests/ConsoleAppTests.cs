using System.IO;
using System.Threading.Tasks;
using Eldatix.CD.ConsoleApplication;
using Xunit;

namespace Eldatix.CD.Core.Tests
{
    public sealed class ArgumentsApp : CDConsoleApp
    {
        public static ArgumentsApp LastRun;

        [Argument(Position = 0, Mandatory = true)]
        public string Input { get; set; }

        [Argument(Position = 1)]
        public int Count { get; set; }

        [Argument]
        public bool Verbose { get; set; }

        [Argument("Out")]
        public DirectoryInfo Output { get; set; }

        protected override Task<int> MainAsync()
        {
            LastRun = this;
            return base.MainAsync();
        }

        public static int Start(params string[] args) => Run<ArgumentsApp>(args);
    }

    public class ConsoleAppTests
    {
        [Fact]
        public void ParsesSwitchesNamedValuesAndPositionals()
        {
            Assert.Equal(0, ArgumentsApp.Start("-VERBOSE", "-out:logs", "first", "5"));
            var app = ArgumentsApp.LastRun;
            Assert.True(app.Verbose);
            Assert.Equal("logs", app.Output.Name);
            Assert.Equal("first", app.Input);
            Assert.Equal(5, app.Count);

            // A positional parameter given by name frees its slot for the next positional value.
            Assert.Equal(0, ArgumentsApp.Start("-Input:named", "7"));
            app = ArgumentsApp.LastRun;
            Assert.Equal("named", app.Input);
            Assert.Equal(7, app.Count);
            Assert.False(app.Verbose);
        }

        [Theory]
        [InlineData("-Verbose")]
        [InlineData("a", "1", "extra")]
        [InlineData("a", "notanumber")]
        public void BadCommandLineEndsWithExitCodeOne(params string[] args)
        {
            ArgumentsApp.LastRun = null;
            Assert.Equal(1, ArgumentsApp.Start(args));
            Assert.Null(ArgumentsApp.LastRun);
        }
    }
}
