using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Eldatix.CD.Module.Context;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Runtime;
using Newtonsoft.Json;
using Xunit;

namespace CD.Storage.Tests
{
    public class StorageManagerTests
    {
        /// <summary>
        /// Sets CDModuleContext.Current the way the module runtime does before it loads services.
        /// </summary>
        internal static void SetModuleContext(IReadOnlyDictionary<string, string> settings)
        {
            // The constructor is non-public, so reflection passes the settings and a minimal
            // manifest. Current is static, so later tests in the process see this context.
            var context = (CDModuleContext)Activator.CreateInstance(typeof(CDModuleContext), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { settings, "<ModuleManifest />" }, null);
            typeof(CDModuleContext).GetProperty(nameof(CDModuleContext.Current)).SetValue(null, context);
        }

        /// <summary>
        /// Creates the services of an assembly as the module runtime's ServiceLoader does: from its
        /// CDModuleService attributes.
        /// </summary>
        private static object[] LoadServices(Assembly assembly) =>
            assembly.GetCustomAttributes<CDModuleServiceAttribute>()
                    .Select(a => Activator.CreateInstance(Type.GetType(a.TypeName, true)))
                    .ToArray();

        [Fact]
        public async Task ModuleServiceGivesTheConfiguredAccounts()
        {
            using (var root = new TempFolder())
            {
                // The "storage" setting is JSON: accounts keyed by name, each with a type and a
                // connection string. A FileSystem account's connection string is its root folder.
                var storage = new { accounts = new Dictionary<string, object> { ["APS"] = new { type = "FileSystem", connectionString = root.Path } } };
                SetModuleContext(new Dictionary<string, string> { ["storage"] = JsonConvert.SerializeObject(storage) });

                // The assembly declares exactly one module service, and it is the storage manager.
                var manager = Assert.IsAssignableFrom<ICDStorageManager>(Assert.Single(LoadServices(typeof(CDStorageManager).Assembly)));

                Assert.True(manager.HasAccount("APS"));
                // Account names match case-sensitively.
                Assert.False(manager.HasAccount("aps"));
                var container = manager.GetAccount("APS").CreateBlobClient().GetContainerReference("aps");
                await container.CreateIfNotExistsAsync();
                await container.GetBlobReference("m.json").WriteTextAsync("{}");
                // The container becomes a folder under the root, and the blob becomes a file in
                // it.
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(root.Path, "aps", "m.json")));

                // An account that is not configured throws with 404 and AccountNotFound, rather
                // than returning null.
                var error = Assert.Throws<CDStorageException>(() => manager.GetAccount("Cache"));
                Assert.Equal(HttpStatusCode.NotFound, error.HttpStatusCode);
                Assert.Equal("AccountNotFound", error.ErrorCode);
            }
        }
    }
}
