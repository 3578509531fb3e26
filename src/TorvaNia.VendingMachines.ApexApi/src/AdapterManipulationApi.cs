/*
 * Connects one vending adapter to the Apex cloud services so that a temporary user can open a
 * device location. Initialize walks a fixed chain of lookups: device info by serial number, the
 * site's dispense rules, the rule named by RuleNameTempUsers, and that rule's restriction
 * allocation code. It keeps the rule, the rules and users clients, and the allocation code for
 * later calls. DispenseAsync then creates and assigns a user and promotes the device, while
 * RemoveUserAsync demotes the device and overwrites the same user's details; both reach the device
 * through SetCheckTimeout. In emulator mode no client is created, and the dispense and remove
 * calls return before any remote call.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Integration.Apex;
    using Eldatix.TorvaNia.Integration.Apex.Client;
    using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
    using Eldatix.TorvaNia.Integration.Apex.Client.Models;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    public class AdapterManipulationApi : IDisposable
    {
        private const string RuleNameTempUsers = "Temporary Users";

        private const string UserNameTempUser = "TemporaryUser";

        /// <summary>
        /// Passed as the promote duration in DispenseAsync: 600 seconds, which is ten minutes.
        /// </summary>
        private const int MaximumWaitTimeForDispenseSeconds = 600;

        private readonly object _syncRoot = new object();

        private string _allocationCodeId;

        private IRulesApiClient _rulesApi;

        private IUsersApiClient _usersApi;

        private SiteRule _rule;

        private int _customerId;

        /// <summary>
        /// Keys of the form barcode_lastName already handled by RemoveUserAsync; repeat calls for
        /// the same pair return early.
        /// </summary>
        private readonly List<string> _removedUsers;

        public AdapterManipulationApi()
        {
            this._removedUsers = new List<string>();
        }

        public bool IsInitialized => !string.IsNullOrEmpty(this._allocationCodeId);

        /// <summary>
        /// After the allocation code id is set, later calls return true at once, so the chain runs
        /// only until it succeeds. Each remote call is waited on synchronously through Result, and
        /// any null or empty answer logs a failure and returns false. credentials is dereferenced
        /// before any check, so it must not be null.
        /// </summary>
        public bool Initialize(string source, string serialNo, ClientCredentials credentials, int customerId)
        {
            if (VendingMachinesSettings.Instance.IsEmulatorEnabled)
            {
                this._allocationCodeId = "allocationCode_test";
                return true;
            }

            lock (this._syncRoot)
            {
                if (!string.IsNullOrEmpty(this._allocationCodeId))
                {
                    return true;
                }

                // Stored before any remote call so that SetCheckTimeout can later pass the
                // customer id for the current principal.
                this._customerId = customerId;

                var factory = new ApexApiClientFactory();
                var deviceClient = factory.CreateDevicesClient(credentials.ID, credentials.Secret);
                if (deviceClient == null)
                {
                    VendingMachinesEventSource.Log.Failure($"({source}): devices api client was not created.");
                    return false;
                }

                var info = deviceClient.GetDeviceInfoAsync(serialNo).Result;
                if (info == null)
                {
                    VendingMachinesEventSource.Log.Failure($"({source}): devices info is not available.");
                    return false;
                }

                this._rulesApi = factory.CreateRulesClient(credentials.ID, credentials.Secret);
                var siteRules = this._rulesApi.GetDispenseSiteRulesAsync(info.SiteId).Result;
                if (siteRules == null || siteRules.Count() == 0)
                {
                    VendingMachinesEventSource.Log.Failure($"({source}): dispense rules are not available for site '{info.SiteId}'.");
                    return false;
                }

                // Only a rule whose name equals "Temporary Users" exactly is used; if several
                // match, the first one wins.
                this._rule = siteRules.Where(r => r.RuleName == RuleNameTempUsers).FirstOrDefault();
                if (this._rule == null)
                {
                    VendingMachinesEventSource.Log.Failure($"({source}): dispense site rule 'Temporary Users' does not exist.");
                    return false;
                }

                var allocationCode = this._rulesApi.GetRestrictionAllocationCodeAsync(this._rule.RuleId).Result;
                if (allocationCode == null || allocationCode.Count() == 0)
                {
                    VendingMachinesEventSource.Log.Failure($"({source}): restriction allocation code does not exist.");
                    return false;
                }

                // The allocation code id is assigned last because IsInitialized depends on it
                // alone. A failure at any earlier step leaves the instance uninitialized, and a
                // later call repeats the whole chain.
                this._usersApi = factory.CreateUsersClient(credentials.ID, credentials.Secret);

                this._allocationCodeId = allocationCode.First();

                return true;
            }
        }

        /// <summary>
        /// Creates the temporary user, assigns it to the rule and the allocation instance, then
        /// promotes the device. Returns false, creating no user, when the instance lookup fails or
        /// the users client is absent. Exceptions from the user calls propagate. In emulator mode it
        /// returns true without any call, as Initialize created no clients.
        /// </summary>
        public async Task<bool> DispenseAsync(string source, string allocationInstanceName, string storageDeviceId, string barCode, string lastName)
        {
            if (!this.IsInitialized)
            {
                // Reached when Initialize was never called or failed. In emulator mode Initialize
                // always sets the id, so this check passes there.
                throw new Exception($"'{source}' adapter is not initialized");
            }

            if (VendingMachinesSettings.Instance.IsEmulatorEnabled)
            {
                return true;
            }

            // The instance name comes from ApexHelper.GetAllocationInstanceName, for example
            // "7_15-3"; only the first instance returned is used below.
            var instances = await this._rulesApi.GetAllocationInstancesAsync(this._allocationCodeId, allocationInstanceName);
            if (instances == null || instances.Count() == 0)
            {
                VendingMachinesEventSource.Log.Failure($"({source}): allocation instance is not available.");
                return false;
            }

            if (this._usersApi == null)
            {
                VendingMachinesEventSource.Log.Failure($"({source}): users client is not available.");
                return false;
            }

            // The barcode is the user key in all three calls, which lets RemoveUserAsync and the
            // notification matching find this user later.
            await this._usersApi.CreateUserAsync(barCode, UserNameTempUser, null, lastName, barCode);
            // Assignment uses the rule's SiteRuleId, while Initialize fetched the allocation code
            // by its RuleId.
            await this._usersApi.AssignUsersToSiteRuleAsync(this._rule.SiteRuleId, new[] { barCode }, null);
            await this._usersApi.AssignUserToAllocationInstanceAsync(this._rule.SiteRuleId, instances.First(), barCode);

            // Errors while promoting are logged inside SetCheckTimeout and not rethrown, so the
            // method still returns true when promotion fails.
            await this.SetCheckTimeout(storageDeviceId, TimeSpan.FromSeconds(MaximumWaitTimeForDispenseSeconds));
            
            return true;
        }

        /// <summary>
        /// Called both when a notification arrives and when a pick is cancelled. The dedupe key
        /// limits the demotion and user update to one pass per barcode and last name pair. The key
        /// is recorded before the remote calls, so if they throw, a retry for the same pair does
        /// nothing.
        /// </summary>
        public async Task RemoveUserAsync(string source, string barCode, string lastName, string storageDeviceId)
        {
            if (string.IsNullOrWhiteSpace(barCode))
            {
                throw new Exception($"'{source}': barcode is not set");
            }

            if (string.IsNullOrWhiteSpace(lastName))
            {
                throw new Exception($"'{source}': last name is not set");
            }

            var userKey = $"{barCode}_{lastName}";
            if (this._removedUsers.Contains(userKey))
            {
                return;
            }

            this._removedUsers.Add(userKey);

            // In emulator mode there is no users client to update.
            if (VendingMachinesSettings.Instance.IsEmulatorEnabled)
            {
                return;
            }

            // A zero span selects the demote branch of SetCheckTimeout.
            await this.SetCheckTimeout(storageDeviceId, TimeSpan.Zero);

            // The 16 bytes of a new GUID encode to a 24-character Base64 string. It is written
            // into three argument positions of the update, while the barcode still identifies the
            // user.
            var randomString = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

            await this._usersApi.UpdateUserAsync(
                barCode,
                randomString,
                null,
                lastName,
                randomString,
                false,
                randomString)

                .ConfigureAwait(false);
        }

        /// <summary>
        /// TimeSpan.Zero demotes the device, and any other span promotes it for that long. A
        /// missing storage device id and any error from the integration client are caught and
        /// logged with the stack trace, so callers never see a failure from here.
        /// </summary>
        private async Task SetCheckTimeout(string storageDeviceId, TimeSpan time)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(storageDeviceId))
                {
                    throw new Exception("Storage device id is not set");
                }

                // Uses the customer id stored by Initialize and applies it to
                // Thread.CurrentPrincipal of the thread running this code.
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(this._customerId);

                var client = new ApexIntegrationClientFactory().CreateApexIntegrationClient();

                if (time == TimeSpan.Zero)
                {
                    await client.DemoteDeviceAsync(storageDeviceId);
                }
                else
                {
                    await client.PromoteDeviceAsync(storageDeviceId, time);
                }
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"Integration client error: {e.Message}, {e.StackTrace}");
            }
        }

        public void Dispose()
        {

        }
    }
}
