using System;
using System.Linq;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using System.Net;
using System.Net.Http;
using Xunit;

namespace StockDailyUse.Tests
{
    /// <summary>
    /// Each controller group of the stock daily-use API, called over HTTP on the running module with a shop-floor
    /// token and a device id, as the shop-floor clients call it. No SQL Server is here: a request that reads the
    /// daily-use database is followed to its connection, and the module answers as when the database cannot be
    /// reached (400 "NotSpecificException" from its exception filter, or, for an OData set queried while the answer
    /// is written, 500 with the provider's failure).
    /// </summary>
    [CollectionDefinition("module")]
    public class ModuleCollection : ICollectionFixture<RunningModule>
    {
    }

    /// <summary>
    /// Shares the single running module with every class in the "module" collection.
    /// </summary>
    [Collection("module")]
    public class ModuleJobTests
    {
        /// <summary>
        /// The answer when a database read fails inside a controller.
        /// </summary>
        private const string NotSpecific = "NotSpecificException";
        /// <summary>
        /// The failure reported when an OData set is queried while the answer is written.
        /// </summary>
        private const string ProviderFailed = "The underlying provider failed on Open.";

        private readonly RunningModule _m;

        public ModuleJobTests(RunningModule module)
        {
            _m = module;
        }

        /// <summary>
        /// Sends with a shop-floor token and returns the body. The request must be followed to a
        /// database connection and answered with the expected status.
        /// </summary>
        private string ToTheDatabase(string path, HttpStatusCode expected, HttpMethod method = null, string json = null)
        {
            using (var client = _m.Client())
            {
                return _m.SendToTheDatabase(client, method ?? HttpMethod.Get, path, expected, json);
            }
        }

        [Fact]
        public void Health_check_answers_anonymously()
        {
            using (var client = _m.Client(withToken: false))
            {
                // No token is needed. A "Version" field shows the health controller itself
                // answered.
                Assert.Contains("\"Version\"", RunningModule.Send(client, HttpMethod.Get, "StockDailyUseHealth/Check", HttpStatusCode.OK));
            }
        }

        [Fact]
        public void Synchronization_worker_runs_and_the_listener_tries_the_notifications_hub_while_the_module_answers()
        {
            // The tasks database is not here and the Administration's address answers 404: both are only logged.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            // Polls every 200 ms for up to 60 seconds until both the worker start and the hub
            // request have been seen.
            while (DateTime.UtcNow < deadline && !(_m.ModuleLog.Any(x => x.StartsWith("Task worker for 'SynchronizeTask")) &&
                                                   _m.AdministrationRequests.Any(x => x.StartsWith("/Administration/ShopFloorNotifications/ShopFloorNotificationsSignalRHub/"))))
            {
                System.Threading.Thread.Sleep(200);
            }

            // The first worker's full task list is matched, not just its first name.
            Assert.Contains(_m.ModuleLog, x => x.StartsWith("Task worker for 'SynchronizeTask, SynchronizeMatchingItems, SendEmailTask, SynchronizePolicies' started"));
            Assert.Contains(_m.ModuleLog, x => x.StartsWith("Task worker for 'SynchronizeChanges' started"));
            Assert.Contains(_m.AdministrationRequests, x => x.StartsWith("/Administration/ShopFloorNotifications/ShopFloorNotificationsSignalRHub/"));
            using (var client = _m.Client(withToken: false))
            {
                // The module still answers after the worker and listener failures were logged.
                RunningModule.Send(client, HttpMethod.Get, "StockDailyUseHealth/Check", HttpStatusCode.OK);
            }
        }

        [Fact]
        public void Requests_without_a_shop_floor_token_are_refused()
        {
            using (var client = _m.Client(withToken: false))
            {
                // The token is refused before the request is routed or its body read.
                RunningModule.Send(client, HttpMethod.Get, "$metadata", HttpStatusCode.Unauthorized);
                RunningModule.Send(client, HttpMethod.Get, "Items", HttpStatusCode.Unauthorized);
                RunningModule.Send(client, HttpMethod.Post, "Logs/CreateSystemEvent", HttpStatusCode.Unauthorized, "{}");
            }
        }

        [Fact]
        public void Metadata_and_swagger_documents_describe_the_daily_use_sets()
        {
            using (var client = _m.Client())
            {
                var metadata = RunningModule.Send(client, HttpMethod.Get, "$metadata", HttpStatusCode.OK);
                Assert.Contains("<EntitySet Name=\"Picks\"", metadata);
                Assert.Contains("<EntitySet Name=\"StorageDeviceViews\"", metadata);
                // The bound action is described in the model's metadata.
                Assert.Contains("Name=\"PickForServiceMany\" IsBound=\"true\"", metadata);

                var swagger = RunningModule.Send(client, HttpMethod.Get, "swagger/docs/v1", HttpStatusCode.OK);
                Assert.Contains("\"basePath\":\"/StockDailyUse/\"", swagger);
                Assert.Contains("\"/Picks({key})\"", swagger);
            }
        }

        [Fact]
        public void Lookups_read_the_item_custom_fields_from_the_database()
        {
            Assert.Equal(NotSpecific, ToTheDatabase("StockLookups('PickRule')", HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Item_catalogue_is_read_from_the_database()
        {
            Assert.Equal(NotSpecific, ToTheDatabase("Items", HttpStatusCode.BadRequest));
            // ItemCategories is an OData set queried while the answer is written, so it gets 500
            // rather than 400.
            Assert.Contains(ProviderFailed, ToTheDatabase("ItemCategories", HttpStatusCode.InternalServerError));
            Assert.Equal(NotSpecific, ToTheDatabase("CustomFields/GetNewOrLegacy", HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Stock_structure_and_hardware_are_read_from_the_database()
        {
            // As the vending machines module asks for a device's hardware.
            Assert.Contains(ProviderFailed, ToTheDatabase("StorageDeviceViews?$filter=DeviceId eq 'Device1'", HttpStatusCode.InternalServerError));
            Assert.Equal(NotSpecific, ToTheDatabase("StockLocations", HttpStatusCode.BadRequest));
            Assert.Equal(NotSpecific, ToTheDatabase("DeviceViews", HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Assignments_and_quantity_settings_are_read_from_the_database()
        {
            Assert.Equal(NotSpecific, ToTheDatabase("ItemQuantitySettings", HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Transactions_reach_the_database_and_an_action_the_model_lacks_is_no_OData_call()
        {
            Assert.Contains(ProviderFailed, ToTheDatabase("Picks", HttpStatusCode.InternalServerError));

            // The stock daily-use client's ItemActions/RestockMany names no action of the model or the controller.
            using (var client = _m.Client())
            {
                // Refused with 406 without opening a database connection.
                _m.SendNotToTheDatabase(client, HttpMethod.Post, "ItemActions/RestockMany", HttpStatusCode.NotAcceptable, "{}");
            }
        }

        [Fact]
        public void Inventory_and_cost_allocation_are_read_from_the_database()
        {
            Assert.Equal(NotSpecific, ToTheDatabase("Inventories", HttpStatusCode.BadRequest));
            Assert.Equal(NotSpecific, ToTheDatabase("CostAllocationDefinitions", HttpStatusCode.BadRequest));
        }

        [Fact]
        public void Settings_privileges_logs_and_Trajectory_integration_reach_the_database()
        {
            Assert.Equal(NotSpecific, ToTheDatabase("Settings/Get", HttpStatusCode.BadRequest));
            Assert.Equal(NotSpecific, ToTheDatabase("ShopFloorPrivileges/Get", HttpStatusCode.BadRequest));
            Assert.Equal(NotSpecific, ToTheDatabase("Logs/CreateSystemEvent", HttpStatusCode.BadRequest, HttpMethod.Post,
                "{\"Category\":\"Stock\",\"Module\":\"Tests\",\"Message\":\"m\"}"));
            // Parameters travel in the query string; the POST has no body.
            Assert.Equal(NotSpecific, ToTheDatabase("StockDailyUseIntegration/SynchronizeDeviceAccess?storageDeviceId=SD1", HttpStatusCode.BadRequest, HttpMethod.Post));
            // The module records the underlying SqlException among its failures.
            Assert.Contains(_m.Failures, failure => failure.Contains("SqlException"));
        }
    }

    /// <summary>
    /// The stock daily-use client's calls, as the vending machines and access-control services make them, against the
    /// running module.
    /// </summary>
    [Collection("module")]
    public class ClientTests
    {
        private readonly RunningModule _m;

        public ClientTests(RunningModule module)
        {
            _m = module;
        }

        [Fact]
        public void A_devices_hardware_is_asked_of_the_module_which_reads_the_database()
        {
            // The services call it as the customer's user.
            System.Threading.Thread.CurrentPrincipal = new System.Security.Claims.ClaimsPrincipal(
                new System.Security.Claims.ClaimsIdentity(new[] { new System.Security.Claims.Claim("cust_id", "1") }, "Bearer"));
            // The client is created for Device1 with a token taken from the running module.
            var client = new StockDailyUseClientFactory().Create("Device1", _m.Token());
            var connections = _m.DatabaseConnections;

            // Simple.OData.Client reports the 500 as a WebRequestException carrying the status
            // code and the response body.
            var failure = Assert.Throws<Simple.OData.Client.WebRequestException>(() => client.GetStorageDevicesAsync("Device1").GetAwaiter().GetResult());

            Assert.True(_m.DatabaseConnections > connections);
            Assert.Equal(HttpStatusCode.InternalServerError, failure.Code);
            Assert.Contains("The underlying provider failed on Open.", failure.Response);
        }
    }

    /// <summary>
    /// The controllers' own checks that answer before any database read.
    /// </summary>
    [Collection("module")]
    public class ControllerRuleTests
    {
        private readonly RunningModule _m;

        public ControllerRuleTests(RunningModule module)
        {
            _m = module;
        }

        [Fact]
        public void A_storage_device_id_is_required()
        {
            using (var client = _m.Client())
            {
                // An empty storageDeviceId is refused before any database connection.
                Assert.Contains("MissingEntityId", _m.SendNotToTheDatabase(client, HttpMethod.Get, "RotatorStorageModule/GetList?storageDeviceId=", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void Query_options_are_validated_against_the_model()
        {
            using (var client = _m.Client())
            {
                // Query options are checked against the model before any query is run.
                Assert.Contains("The $top query option requires a non-negative integer value",
                    RunningModule.Send(client, HttpMethod.Get, "StorageDeviceViews?$top=abc", HttpStatusCode.BadRequest));
                Assert.Contains("Could not find a property named 'Nope'",
                    RunningModule.Send(client, HttpMethod.Get, "StorageDeviceViews?$orderby=Nope", HttpStatusCode.BadRequest));
            }
        }
    }
}
