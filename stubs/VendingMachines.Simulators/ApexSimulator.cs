// Stand-in for the Apex cloud vending API (not the real service): answers the calls of the Apex client.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Routes: POST token (client credentials, form body), then with "Bearer {token}": GET devices/{sn},
    /// GET siterules?siteId=, GET allocodes?ruleId=, GET allocodes/{id}/alloinstances?name=, POST users,
    /// PATCH users/{employeeId}, PATCH siterules/{id}/siterulemembers, POST siterules/{id}/instancemembers.
    /// A missing or stale token gets 401, an unknown resource 404 with code AST-00004.
    /// </summary>
    public class ApexSimulator : IDisposable
    {
        public const int DefaultPort = 8010;

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _clients = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _deviceSites = new ConcurrentDictionary<string, string>();
        private readonly List<SiteRule> _siteRules = new List<SiteRule>();
        private readonly ConcurrentDictionary<string, string> _allocationCodes = new ConcurrentDictionary<string, string>();
        private readonly List<Tuple<string, string, string>> _allocationInstances = new List<Tuple<string, string, string>>();
        private int _tokenCount;

        public ApexSimulator(int port = DefaultPort)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        public string BaseUri => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// The token that authorizes calls; a new one is issued on every token request.
        /// </summary>
        public string CurrentToken { get; private set; }

        /// <summary>
        /// Users by employee id.
        /// </summary>
        public ConcurrentDictionary<string, ApexUser> Users { get; } = new ConcurrentDictionary<string, ApexUser>();

        /// <summary>
        /// Employee ids that are members of each site rule.
        /// </summary>
        public ConcurrentDictionary<string, HashSet<string>> SiteRuleMembers { get; } = new ConcurrentDictionary<string, HashSet<string>>();

        /// <summary>
        /// (site rule id, allocation instance id, user name) of each instance member.
        /// </summary>
        public ConcurrentQueue<Tuple<string, string, string>> InstanceMembers { get; } = new ConcurrentQueue<Tuple<string, string, string>>();

        /// <summary>
        /// "METHOD path?query" of every request, in arrival order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Paths (without query) that answer with a server fault: status code and body.
        /// </summary>
        public ConcurrentDictionary<string, Tuple<int, string>> Faults { get; } = new ConcurrentDictionary<string, Tuple<int, string>>();

        public ApexSimulator AddClient(string clientId, string clientSecret)
        {
            _clients[clientId] = clientSecret;
            return this;
        }

        public ApexSimulator AddDevice(string serialNumber, string siteId)
        {
            _deviceSites[serialNumber] = siteId;
            return this;
        }

        public ApexSimulator AddSiteRule(string siteId, string siteRuleId, string ruleId, string ruleName, string ruleType = "DISPENSE")
        {
            lock (_siteRules)
            {
                _siteRules.Add(new SiteRule { SiteId = siteId, SiteRuleId = siteRuleId, RuleId = ruleId, RuleName = ruleName, RuleType = ruleType });
            }
            return this;
        }

        public ApexSimulator AddAllocationCode(string ruleId, string allocationCodeId)
        {
            _allocationCodes[ruleId] = allocationCodeId;
            return this;
        }

        public ApexSimulator AddAllocationInstance(string allocationCodeId, string instanceId, string name)
        {
            lock (_allocationInstances)
            {
                _allocationInstances.Add(Tuple.Create(allocationCodeId, instanceId, name));
            }
            return this;
        }

        public ApexSimulator Start()
        {
            _listener.Start();
            Task.Run(ServeAsync);
            return this;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Reply(context, 500, new JObject { ["error"] = ex.Message });
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var method = context.Request.HttpMethod;
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            var segments = path.Split('/');
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }

            Requests.Enqueue($"{method} {path}{context.Request.Url.Query}");

            if (method == "POST" && path == "token")
            {
                var form = HttpUtility.ParseQueryString(body);
                var clientId = form["client_id"] ?? string.Empty;
                if (query["grant_type"] != "client_credentials" || !_clients.TryGetValue(clientId, out var secret) || secret != form["client_secret"])
                {
                    Reply(context, 401, new JObject { ["error"] = "invalid_client" });
                    return;
                }

                CurrentToken = $"token-{Interlocked.Increment(ref _tokenCount)}";
                Reply(context, 200, new JObject { ["access_token"] = CurrentToken, ["token_type"] = "Bearer" });
                return;
            }

            if (CurrentToken == null || context.Request.Headers["Authorization"] != $"Bearer {CurrentToken}")
            {
                Reply(context, 401, new JObject { ["code"] = "AST-00001", ["message"] = "Unauthorized" });
                return;
            }

            if (Faults.TryGetValue(path, out var fault))
            {
                Reply(context, fault.Item1, fault.Item2);
                return;
            }

            if (method == "GET" && segments.Length == 2 && segments[0] == "devices")
            {
                if (!_deviceSites.TryGetValue(segments[1], out var siteId))
                {
                    NotFound(context, $"Device '{segments[1]}' not found");
                    return;
                }

                Reply(context, 200, new JObject
                {
                    ["deviceInfo"] = new JObject
                    {
                        ["deviceSn"] = segments[1],
                        ["name"] = $"Apex {segments[1]}",
                        ["type"] = "LOCKER",
                        ["deviceRegInfo"] = new JObject { ["siteId"] = siteId, ["siteName"] = $"Site {siteId}" },
                        ["deviceConfig"] = new JObject { ["positionGroups"] = new JArray() }
                    }
                });
            }
            else if (method == "GET" && path == "siterules")
            {
                SiteRule[] rules;
                lock (_siteRules)
                {
                    rules = _siteRules.Where(x => x.SiteId == query["siteId"]).ToArray();
                }

                Reply(context, 200, new JObject
                {
                    ["siteRules"] = new JArray(rules.Select(x => new JObject
                    {
                        ["siteRuleId"] = x.SiteRuleId,
                        ["siteId"] = x.SiteId,
                        ["siteName"] = $"Site {x.SiteId}",
                        ["ruleId"] = x.RuleId,
                        ["ruleName"] = x.RuleName,
                        ["ruleType"] = x.RuleType
                    }))
                });
            }
            else if (method == "GET" && path == "allocodes")
            {
                var codes = _allocationCodes.TryGetValue(query["ruleId"] ?? string.Empty, out var code) ? new JArray(new JObject { ["alloCodeId"] = code }) : new JArray();
                Reply(context, 200, new JObject { ["alloCodes"] = codes });
            }
            else if (method == "GET" && segments.Length == 3 && segments[0] == "allocodes" && segments[2] == "alloinstances")
            {
                Tuple<string, string, string>[] instances;
                lock (_allocationInstances)
                {
                    instances = _allocationInstances.Where(x => x.Item1 == segments[1] && (query["name"] == null || x.Item3 == query["name"])).ToArray();
                }

                Reply(context, 200, new JObject { ["alloinstances"] = new JArray(instances.Select(x => new JObject { ["alloinstanceid"] = x.Item2, ["name"] = x.Item3 })) });
            }
            else if (method == "POST" && path == "users")
            {
                var user = ApexUser.From(JObject.Parse(body));
                if (!Users.TryAdd(user.EmployeeId, user))
                {
                    Reply(context, 400, new JObject { ["code"] = "AST-00201", ["message"] = $"User '{user.EmployeeId}' already exists" });
                    return;
                }

                Reply(context, 201, new JObject());
            }
            else if (method == "PATCH" && segments.Length == 2 && segments[0] == "users")
            {
                if (!Users.TryRemove(segments[1], out _))
                {
                    NotFound(context, $"User '{segments[1]}' not found");
                    return;
                }

                var user = ApexUser.From(JObject.Parse(body));
                Users[user.EmployeeId] = user;
                Reply(context, 200, new JObject());
            }
            else if (method == "PATCH" && segments.Length == 3 && segments[0] == "siterules" && segments[2] == "siterulemembers")
            {
                var members = SiteRuleMembers.GetOrAdd(segments[1], _ => new HashSet<string>());
                var failed = new JArray();
                foreach (var change in JArray.Parse(body))
                {
                    var employeeId = (string)change["identityId"];
                    lock (members)
                    {
                        if ((string)change["action"] == "add" && Users.ContainsKey(employeeId))
                        {
                            members.Add(employeeId);
                        }
                        else if ((string)change["action"] == "remove" && members.Remove(employeeId))
                        {
                        }
                        else
                        {
                            failed.Add(new JObject { ["identityId"] = employeeId, ["reason"] = new JObject { ["message"] = $"User '{employeeId}' cannot be changed" } });
                        }
                    }
                }

                Reply(context, 200, new JObject { ["failedMembers"] = failed });
            }
            else if (method == "POST" && segments.Length == 3 && segments[0] == "siterules" && segments[2] == "instancemembers")
            {
                var request = JObject.Parse(body);
                var userName = (string)request["userName"];
                if (!SiteRuleMembers.TryGetValue(segments[1], out var members) || !members.Contains(userName))
                {
                    Reply(context, 400, new JObject { ["code"] = "AST-00461", ["message"] = $"User '{userName}' is not a member of site rule '{segments[1]}'" });
                    return;
                }

                InstanceMembers.Enqueue(Tuple.Create(segments[1], (string)request["costAllocationInstanceId"], userName));
                Reply(context, 201, new JObject { ["instanceMemberId"] = $"member-{InstanceMembers.Count}" });
            }
            else
            {
                NotFound(context, $"No route for {method} {path}");
            }
        }

        private static void NotFound(HttpListenerContext context, string message)
            => Reply(context, 404, new JObject { ["code"] = "AST-00004", ["message"] = message });

        private static void Reply(HttpListenerContext context, int status, JObject body) => Reply(context, status, body?.ToString());

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private sealed class SiteRule
        {
            public string SiteId { get; set; }
            public string SiteRuleId { get; set; }
            public string RuleId { get; set; }
            public string RuleName { get; set; }
            public string RuleType { get; set; }
        }
    }

    public sealed class ApexUser
    {
        public string EmployeeId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BadgeNumber { get; set; }
        public string PassportStatus { get; set; }

        internal static ApexUser From(JObject body) => new ApexUser
        {
            EmployeeId = (string)body["deviceAccessAttrs"]?["employeeId"],
            FirstName = (string)body["firstName"],
            LastName = (string)body["lastName"],
            BadgeNumber = (string)body["deviceAccessAttrs"]?["badgeNumber"],
            PassportStatus = (string)body["deviceAccessAttrs"]?["passportStatus"]
        };
    }
}
