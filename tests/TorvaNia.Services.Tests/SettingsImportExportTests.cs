using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Contracts;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;
using Xunit;

namespace TorvaNia.Services.Tests
{
    public class SettingsImportExportTests
    {
        // The administration services the settings import/export reads (token endpoint, stock, purchase, access control and
        // item import setting defaults, the stock custom fields, the users), answered on 127.0.0.1, one per test process.
        private static readonly Lazy<string> AdministrationServer = new Lazy<string>(StartAdministrationServer);

        /// <summary>
        /// Keyed by absolute path; any other path gets 404 with "{}".
        /// </summary>
        private static readonly Dictionary<string, string> Answers = new Dictionary<string, string>
        {
            ["/adminportalidentity/connect/token"] = "{\"access_token\":\"local\",\"token_type\":\"Bearer\",\"expires_in\":3600}",
            ["/StockAdministration/StockAdministrationSettingGroup/GetSettingDefaults"] =
                "{\"StockSettings\":[{\"Id\":\"ShowItemImages\",\"SettingGroupId\":\"StockSettings\",\"DataType\":\"Boolean\",\"Value\":\"true\"}]}",
            ["/StockAdministration/CustomFields"] =
                "{\"value\":[{\"Id\":\"12\",\"Name\":\"Colour\",\"Type\":\"Text\",\"IsMandatory\":false,\"ListItems\":[]}," +
                "{\"Id\":\"13\",\"Name\":\"Checked\",\"Type\":\"Boolean\",\"IsMandatory\":false,\"ListItems\":[]}]}",
            ["/Purchase/PurchaseSettingGroup/GetSettingDefaults"] =
                "{\"PurchaseSettings\":[{\"Id\":\"CustomOrderIdCurrentValue\",\"SettingGroupId\":\"PurchaseSettings\",\"DataType\":\"Int32\",\"Value\":\"1\"}]}",
            ["/AccessControl/AccessControlSettingGroup/GetSettingDefaults"] =
                "{\"AccessControlSettings\":[{\"Id\":\"DeviceAdministrator\",\"SettingGroupId\":\"AccessControlSettings\",\"DataType\":\"String\"}]}",
            ["/AccessControl/Users"] = "{\"value\":[{\"Name\":\"jdoe\",\"CustomerShortName\":\"ACME\"}]}",
            ["/Integration/ImportItems/ImportItemsSettingGroup/GetSettingDefaults"] = "{}",
        };

        // In-memory stand-ins for 066's repositories (SQL Server).
        private sealed class InMemorySettingValueRepository : ISettingValueRepository
        {
            public readonly List<SettingValue> Items = new List<SettingValue>();
            public IQueryable<SettingValue> Get() => Items.AsQueryable();
            public SettingValue Get(string id) => Items.SingleOrDefault(x => x.Id == id);
            public void Add(SettingValue item) => Items.Add(item);
            public bool Update(SettingValue item, string id) => true;
            public bool Delete(string id) => Items.RemoveAll(x => x.Id == id) > 0;
            public bool Delete(SettingValue item) => Items.Remove(item);
            /// <summary>
            /// A new Guid on each call.
            /// </summary>
            public string GetId() => Guid.NewGuid().ToString();
            public IReadOnlyCollection<string> GetIds(int count) => Enumerable.Range(0, count).Select(x => GetId()).ToList();
            /// <summary>
            /// Keeps only ids in the filter; a null filter removes everything.
            /// </summary>
            public int DeleteAll(string[] idsExcludeFilter = null) => Items.RemoveAll(x => idsExcludeFilter == null || !idsExcludeFilter.Contains(x.Id));
        }

        private sealed class InMemorySettingGroupRepository : ISettingGroupRepository
        {
            /// <summary>
            /// Only these two groups are known; the export test checks that a new StockSettings
            /// value gets InternalId 4.
            /// </summary>
            private readonly SettingGroup[] _groups = { new SettingGroup { Id = "StockSettings", InternalId = 4 }, new SettingGroup { Id = "PurchaseSettings", InternalId = 5 } };
            public IQueryable<SettingGroup> Get() => _groups.AsQueryable();
            public SettingGroup Get(string id) => _groups.SingleOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Points the process-wide settings at this server for one test (an on-premise customer, and the admin portal token
        /// provider made anew, since the factory keeps the one made at its first use), and puts back what was there.
        /// </summary>
        private sealed class AdministrationSettings : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so these hold the values from
            /// before the test.
            /// </summary>
            private readonly string _baseUri = ConnectivitySettings.Instance.AdministrationBaseUri;
            private readonly bool _isOnPremise = ConnectivitySettings.Instance.IsOnPremise;
            private readonly string _customerSecret = SecuritySettings.Instance.CustomerSecret;
            private readonly int _customerId = SecuritySettings.Instance.CustomerId;
            private readonly int? _brandId = SecuritySettings.Instance.BrandId;
            private readonly int[] _brandIds = SecuritySettings.Instance.BrandIds;
            private readonly ITokenProvider _tokenProvider = TokenProviderFactory.AdminPortalInstance;

            public AdministrationSettings()
            {
                ConnectivitySettings.Instance.AdministrationBaseUri = AdministrationServer.Value;
                ConnectivitySettings.Instance.IsOnPremise = true;
                SecuritySettings.Instance.CustomerSecret = "local";
                SecuritySettings.Instance.CustomerId = 7;
                SecuritySettings.Instance.BrandId = 1;
                SecuritySettings.Instance.BrandIds = null;
                // GetTokenProvider is private and reached by reflection; if it is renamed,
                // GetMethod returns null and Invoke throws.
                TokenProviderFactory.AdminPortalInstance = (ITokenProvider)typeof(TokenProviderFactory).GetMethod("GetTokenProvider", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { AdministrationServer.Value + "/adminportalidentity/connect/token" });
            }

            public void Dispose()
            {
                ConnectivitySettings.Instance.AdministrationBaseUri = _baseUri;
                ConnectivitySettings.Instance.IsOnPremise = _isOnPremise;
                SecuritySettings.Instance.CustomerSecret = _customerSecret;
                SecuritySettings.Instance.CustomerId = _customerId;
                SecuritySettings.Instance.BrandId = _brandId;
                SecuritySettings.Instance.BrandIds = _brandIds;
                TokenProviderFactory.AdminPortalInstance = _tokenProvider;
            }
        }

        private static IContainer BuildImportContainer(InMemorySettingValueRepository values)
        {
            // As 009 builds it for import: the program's settings module, its SQL repositories replaced.
            var builder = new ContainerBuilder();
            builder.RegisterModule(new SettingsModule { IsForImport = true });
            builder.RegisterInstance(values).As<ISettingValueRepository>();
            // Registered as a type, so each resolve gets a new repository; it holds no state.
            builder.RegisterType<InMemorySettingGroupRepository>().As<ISettingGroupRepository>();
            return builder.Build();
        }

        /// <summary>
        /// Null Messages count as no keys.
        /// </summary>
        private static string[] Keys(EntityValidationResult result) => result.Messages?.Select(x => x.MessageKey).ToArray() ?? new string[0];

        [Fact]
        public void Imported_setting_values_must_fit_their_type_allowed_values_custom_fields_and_login_rules()
        {
            var values = new InMemorySettingValueRepository();
            // The stored attempt count is 0, so turning retries on alone fails.
            values.Items.Add(new SettingValue { Id = "MaxNumberOfLoginAttempts", SettingGroupId = "AccessControlSettings", Value = "0" });
            values.Items.Add(new SettingValue { Id = "UseCostCenters", SettingGroupId = "StockSettings", DataType = "Boolean", Value = "true" });

            using (new AdministrationSettings())
            using (var container = BuildImportContainer(values))
            using (new Principal(7))
            {
                var validation = container.Resolve<IImportExportSettingValueValidationService>();
                // DataType is String only when allowed values are given.
                SettingValue Setting(string id, string value, string allowed = null) => new SettingValue { Id = id, Value = value, DataType = allowed == null ? null : "String", AllowedValues = allowed };

                // "12" names a text custom field, accepted although it is not in ItemId|Name.
                var colour = Setting("DailyUseItemIdentificationField1", "12", "ItemId|Name");
                var yesNo = Setting("AdministrationItemIdentificationField1", "13", "ItemId|Name");
                var unknownField = Setting("AdministrationItemIdentificationField2", "99", "ItemId|Name");
                var boolean = Setting("UseCostCenters", "yes");
                var day = Setting("FirstDayOfWeek", "Friday");
                var email = Setting("Email", "not an address");
                // Import may not set the order counter.
                var counter = Setting("CustomOrderIdCurrentValue", "5");
                var retry = Setting("RetryPolicyForLogin", "true");
                var results = validation.ValidateBeforeUpdateMany(new[] { colour, yesNo, unknownField, boolean, day, email, counter, retry });

                Assert.False(results[colour].IsCritical);
                Assert.Contains("CustomFieldBoolNotAllowedForItemIdentification", Keys(results[yesNo]));
                Assert.Contains("InvalidSettingValueValidValues", Keys(results[unknownField]));
                Assert.Contains("InvalidSettingValue", Keys(results[boolean]));
                Assert.Contains("InvalidSettingValueValidValues", Keys(results[day]));
                Assert.Contains("InvalidSettingValue", Keys(results[email]));
                Assert.Contains("CustomOrderIdCurrentValueCannotBeSet", Keys(results[counter]));
                // Turning retries on needs a positive stored attempt count.
                Assert.Contains("InvalidMaxNoOfLoginAttempts", Keys(results[retry]));
                // The same batch sets the attempt count to 3, so the retry setting passes.
                Assert.DoesNotContain(validation.ValidateBeforeUpdateMany(new[] { Setting("MaxNumberOfLoginAttempts", "3"), Setting("RetryPolicyForLogin", "true") }).Values, x => x.IsCritical);

                // Import may neither add nor delete settings.
                Assert.Contains("SettingAddingNotAllowed", Keys(validation.ValidateBeforeAddMany(new[] { Setting("New", "1") }).Single().Value));
                Assert.Contains("SettingDeletionNotAllowed", Keys(validation.ValidateBeforeDeleteMany(new[] { Setting("Email", "") }).Single().Value));
            }
        }

        [Fact]
        public void Export_adds_module_defaults_and_import_writes_back_with_the_program_forms()
        {
            var values = new InMemorySettingValueRepository();
            // Stored with the customer short name; export gives the bare name.
            values.Items.Add(new SettingValue { Id = "DeviceAdministrator", SettingGroupId = "AccessControlSettings", Value = "ACME\\jdoe" });
            // Stored with the "CustomField" prefix; export drops it and import adds it back, "7"
            // becoming "CustomField7".
            values.Items.Add(new SettingValue { Id = "DailyUseItemIdentificationField1", SettingGroupId = "StockSettings", Value = "CustomFieldCF12" });
            // Neither exported nor changed by import: it stays "5" after the update below.
            values.Items.Add(new SettingValue { Id = "SynchronizationPeriod", SettingGroupId = "StockSettings", Value = "5" });
            values.Items.Add(new SettingValue { Id = "CustomOrderIdRangeFrom", SettingGroupId = "PurchaseSettings", Value = "100" });
            values.Items.Add(new SettingValue { Id = "CustomOrderIdCurrentValue", SettingGroupId = "PurchaseSettings", Value = "150" });

            using (new AdministrationSettings())
            using (var container = BuildImportContainer(values))
            using (new Principal(7))
            {
                var storage = container.Resolve<IImportExportSettingValueService>();

                // Export also holds module defaults that are stored nowhere, such as
                // ShowItemImages.
                var exported = storage.Get().ToList();
                Assert.Equal("jdoe", exported.Single(x => x.Id == "DeviceAdministrator").Value);
                Assert.Equal("CF12", exported.Single(x => x.Id == "DailyUseItemIdentificationField1").Value);
                Assert.Equal("true", exported.Single(x => x.Id == "ShowItemImages").Value);
                Assert.DoesNotContain(exported, x => x.Id == "SynchronizationPeriod" || x.Id == "CustomOrderIdCurrentValue");

                storage.UpdateMany(new[]
                {
                    new SettingValue { Id = "ShowItemImages", Value = "false" },
                    new SettingValue { Id = "DailyUseItemIdentificationField1", SettingGroupId = "StockSettings", Value = "7" },
                    new SettingValue { Id = "CustomOrderIdRangeFrom", SettingGroupId = "PurchaseSettings", Value = "500" },
                    new SettingValue { Id = "SynchronizationPeriod", SettingGroupId = "StockSettings", Value = "1" },
                });

                // A setting stored nowhere yet takes the group its module's default names.
                var created = values.Items.Single(x => x.Id == "ShowItemImages");
                // The group comes from the module default, its InternalId from the group
                // repository.
                Assert.Equal(("StockSettings", 4, "false"), (created.SettingGroupId, created.SettingGroupInternalId, created.Value));
                Assert.Equal("CustomField7", values.Items.Single(x => x.Id == "DailyUseItemIdentificationField1").Value);
                // A new order id range restarts the order counter at its default.
                Assert.Equal("500", values.Items.Single(x => x.Id == "CustomOrderIdRangeFrom").Value);
                Assert.Equal("1", values.Items.Single(x => x.Id == "CustomOrderIdCurrentValue").Value);
                Assert.Equal("5", values.Items.Single(x => x.Id == "SynchronizationPeriod").Value);
            }
        }

        private static string StartAdministrationServer()
        {
            // Port 0 lets the system pick a free port, released again for the HTTP listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    // Matches the path only; any query string is ignored.
                    var known = Answers.TryGetValue(context.Request.Url.AbsolutePath, out var answer);
                    context.Response.StatusCode = known ? 200 : 404;
                    context.Response.ContentType = "application/json";
                    var body = Encoding.UTF8.GetBytes(answer ?? "{}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return $"http://127.0.0.1:{port}";
        }
    }
}
