using System;
using System.Threading;
using Eldatix.CD.Module;

namespace Eldatix.CD.Hosting.TestModule
{
    /// <summary>
    /// Settings: "startDelay" (a TimeSpan) holds OnStart back, "failOnStart" (true) makes it throw.
    /// </summary>
    public sealed class TestModule : CDModuleEntryPoint
    {
        protected override void OnStart()
        {
            string value;
            if (Context.Settings.TryGetValue("startDelay", out value))
            {
                // TimeSpan.Parse format, e.g. "00:00:05" holds the start back five seconds; a
                // value it cannot parse throws a FormatException from OnStart.
                Thread.Sleep(TimeSpan.Parse(value));
            }

            if (Context.Settings.TryGetValue("failOnStart", out value) && Boolean.Parse(value))
            {
                throw new InvalidOperationException("TestModule fails on start.");
            }

            // Written only when neither setting stopped the start.
            Console.WriteLine("TestModule started");
        }
    }
}
