using System;
using System.Net;
using System.Net.Http;
using TestSupport;
using Xunit;

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// The daily-use access-control endpoints, called over HTTP on the running module (started as the module
    /// host starts it, on 127.0.0.1). No SQL Server is here: every endpoint that reads the daily-use database
    /// is followed to its repository, which connects to the database's address: the module answers as it does
    /// when the database cannot be reached.
    /// </summary>
    public class AccessControlDailyUseJobTests : IClassFixture<AccessControlDailyUseJobTests.RunningModule>
    {
        /// <summary>
        /// Started once for the whole class and shared by its tests: the shop-floor/Apex server,
        /// the unreachable database, and the module that uses both.
        /// </summary>
        public sealed class RunningModule : IDisposable
        {
            public RunningModule()
            {
                Server = new ShopFloorAndApexServer();
                Database = new AbsentDatabase();
                Module = new AccessControlModule(Server, Database);
            }

            internal AbsentDatabase Database { get; }

            internal ShopFloorAndApexServer Server { get; }

            internal AccessControlModule Module { get; }

            public void Dispose()
            {
                // Disposed in reverse order of creation: the module first, since it uses the other
                // two.
                Module.Dispose();
                Database.Dispose();
                Server.Dispose();
            }
        }

        private readonly RunningModule _running;

        public AccessControlDailyUseJobTests(RunningModule running)
        {
            _running = running;
        }

        /// <summary>
        /// Blocks on the response; a wrong status fails with the method, path, status code and body
        /// in the message.
        /// </summary>
        private static string Send(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            var request = new HttpRequestMessage(method, path);
            // JSON content is added only when given; with null the request has no body.
            if (json != null) request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            using (var response = client.SendAsync(request).Result)
            {
                var body = response.Content.ReadAsStringAsync().Result;
                Assert.True(expected == response.StatusCode, $"{method} {path}: {(int)response.StatusCode} {body}");
                return body;
            }
        }

        /// <summary>
        /// Sends the request and checks that it went to the daily-use database (a new connection to its address).
        /// </summary>
        private string SendToTheDatabase(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            // The count is taken before the call, so only a connection opened during the call
            // proves the request reached the database.
            var connections = _running.Database.Connections;
            var answer = Send(client, method, path, expected, json);
            Assert.True(_running.Database.Connections > connections, $"{method} {path} did not reach the database");
            return answer;
        }

        [Fact]
        public void Health_check_answers_anonymously_and_the_customer_check_reads_the_database()
        {
            using (var client = _running.Module.Client(null))
            {
                // A client created with null carries no token, and the health check still answers
                // 200 with a version.
                Assert.Contains("\"Version\"", Send(client, HttpMethod.Get, "AccessControlDailyUseHealth/Check", HttpStatusCode.OK));

                // HasCustomer asks the daily-use database whether any customer settings row exists.
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Get, "AccessControlDailyUseHealth/HasCustomer", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void Trajectory_user_sync_needs_a_shop_floor_token_and_reads_the_users_from_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                // Without a token the call is refused with 401.
                Send(anonymous, HttpMethod.Post, "AccessControlDailyUseIntegration/SynchronizeTrajectoryUsers?serialNumber=SN1", HttpStatusCode.Unauthorized);

                // With a token the call gets past authorization and fails at the database, giving
                // the module's generic 400 answer.
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Post, "AccessControlDailyUseIntegration/SynchronizeTrajectoryUsers?serialNumber=SN1", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void Daily_use_settings_view_is_read_from_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "AccessControlDailyUseSettingsView/Get", HttpStatusCode.Unauthorized);

                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Get, "AccessControlDailyUseSettingsView/Get", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void Customer_settings_view_is_an_OData_set_read_from_the_database()
        {
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                // The OData set is queried while the answer is written, after the action's exception filter:
                // the failed query comes back as the error of the OData formatter, with its details.
                Assert.Contains("\"type\":\"System.Data.SqlClient.SqlException\"",
                    SendToTheDatabase(client, HttpMethod.Get, "CustomerSettingsView", HttpStatusCode.InternalServerError));
            }
        }

        [Fact]
        public void User_views_set_patch_and_actions_reach_the_users_in_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                // The literal's four backslashes become two in the JSON text and one in the value:
                // acme\anna.
                Send(anonymous, HttpMethod.Post, "UserViews/SendLockedEmail", HttpStatusCode.Unauthorized, "{\"userName\":\"acme\\\\anna\"}");

                // A parameter that the model requires is missing: the model refuses the call before the service.
                var connections = _running.Database.Connections;
                Assert.Contains("missing from the request payload. The missing parameters are: userEmail", Send(client, HttpMethod.Post, "UserViews/ResetPassword", HttpStatusCode.BadRequest, "{\"userName\":\"anna\"}"));
                // The count is unchanged, so the refused call never opened a connection.
                Assert.Equal(connections, _running.Database.Connections);

                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Post, "UserViews/SendLockedEmail", HttpStatusCode.BadRequest, "{\"userName\":\"acme\\\\anna\"}"));
                // With userEmail present, the same call passes the model and reaches the database.
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Post, "UserViews/ResetPassword", HttpStatusCode.BadRequest, "{\"userName\":\"anna\",\"userEmail\":\"anna@example.org\"}"));
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Post, "UserViews/ChangePassword", HttpStatusCode.BadRequest, "{\"userId\":\"u1\",\"userPassword\":\"long enough\"}"));
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, new HttpMethod("PATCH"), "UserViews('u1')", HttpStatusCode.BadRequest, "{\"IsLocked\":false,\"LockedUntil\":null}"));
                // %5C is the encoded backslash, so the filter asks for the name acme\anna.
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Get, "UserViews?$filter=Name eq 'acme%5Canna'", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void User_keys_one_time_access_and_authentication_methods_read_the_keys_from_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "UserKeys/AuthenticationMethods", HttpStatusCode.Unauthorized);

                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Post, "UserKeys/CreateOneTimeAccess?key=R1&type=1", HttpStatusCode.BadRequest, ""));
                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Get, "UserKeys/AuthenticationMethods", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void User_settings_of_the_signed_in_user_start_from_the_user_in_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "UserSettings/Get", HttpStatusCode.Unauthorized);

                Assert.Equal("NotSpecificException", SendToTheDatabase(client, HttpMethod.Get, "UserSettings/Get", HttpStatusCode.BadRequest));
            }
        }

        [Fact]
        public void User_group_views_are_an_OData_set_read_from_the_database()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "UserGroupViews", HttpStatusCode.Unauthorized);

                // As with CustomerSettingsView, this OData set fails while the answer is written,
                // so the result is a 500 carrying the SqlException type, not a 400.
                Assert.Contains("\"type\":\"System.Data.SqlClient.SqlException\"", SendToTheDatabase(client, HttpMethod.Get, "UserGroupViews", HttpStatusCode.InternalServerError));
            }
        }
    }
}
