using System;
using System.IO;
using Eldatix.TorvaNia.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvaNia.Foundation.Tests
{
    /// <summary>
    /// Points every Settings&lt;T&gt; group at a fresh Settings.json. A new environment variable
    /// prefix makes each group load again on its next Instance read.
    /// </summary>
    internal static class TestSettings
    {
        public static string Use(string json, string prefix = null)
        {
            var path = Path.Combine(Path.GetTempPath(), "tn-tests-" + Guid.NewGuid().ToString("N"), "Settings.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
            Settings.DefaultSettingsPath = path;
            Settings.EnvironmentVariablesPrefix = prefix ?? "T" + Guid.NewGuid().ToString("N");
            return path;
        }
    }
}
