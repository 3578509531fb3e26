/*
 * Client for the user and site-rule endpoints, built on ApexApiClient's HTTP client, token and
 * request pipeline. Every method follows the same pattern: build an anonymous request body, log
 * the call, pass a delegate and an anonymous response template to ProcessApiRequestAsync, then log
 * the response. The template fixes the shape of the deserialized result, and its placeholder
 * values are never used. A non-empty message field, or failed members in the case of site-rule
 * membership, is turned into an ApexApiException. AssignUserToAllocationInstanceAsync returns the
 * member id that RemoveUserFromAllocationInstanceAsync later needs.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
    internal sealed class UsersApiClient : ApexApiClient, IUsersApiClient
    {
        public UsersApiClient(string clientId, string clientSecret)
            : base(clientId, clientSecret)
        {
        }

        public async Task<IReadOnlyCollection<User>> GetActiveUsersAsync(string firstNameFilter)
        {
            var responseModel = new { users = new[] { new { firstName = string.Empty, middleName = string.Empty, lastName = string.Empty, deviceAccessAttrs = new { badgeNumber = string.Empty, employeeId = string.Empty, passportStatus = string.Empty } } } };
            // The filter is interpolated into the query as given, so a null filter becomes an
            // empty firstName value. The enum renders as the text "ACTIVE", and results are capped
            // at 999 users.
            var method = $"users?firstName={firstNameFilter}&passportStatus={PassportStatus.ACTIVE}&limit=999";
            ApexClientEventSource.Log.CallingApiMethod($"GET: {method}", null, Token);
            var response = await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            // A null response or users list yields an empty array. Active is true only if the
            // returned status text equals "ACTIVE" exactly.
            return response?.users?.Select(user => new User { FirstName = user.firstName, MiddleName = user.middleName, LastName = user.lastName, BadgeNumber = user.deviceAccessAttrs.badgeNumber, EmployeeId = user.deviceAccessAttrs.employeeId, Active = user.deviceAccessAttrs.passportStatus == PassportStatus.ACTIVE.ToString() }).ToArray() ?? new User[] { };
        }

        public async Task CreateUserAsync(string employeeId, string firstName, string middleName, string lastName, string badgeNumber)
        {
            // New users are always created as active. The employee id and badge number go into the
            // nested deviceAccessAttrs object, not the top level.
            var requestModel = new { firstName, lastName, middleName, deviceAccessAttrs = new { employeeId, badgeNumber, passportStatus = PassportStatus.ACTIVE.ToString() } };
            var responseModel = new { message = string.Empty };
            var method = "users";
            ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, Token);
            var response = await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)), responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            // Failure shows up as a non-empty message in the body. A null response or an empty
            // message counts as success.
            if (!string.IsNullOrEmpty(response?.message))
            {
                throw new ApexApiException(response.message);
            }
        }

        public async Task UpdateUserAsync(string employeeId, string firstName, string middleName, string lastName, string badgeNumber, bool active, string updatedEmployeeId = null)
        {
            // The URL always uses the current employeeId, while the body can carry a new one. With
            // employeeId "E1" and updatedEmployeeId "E2", the call is PATCH users/E1 with body
            // employeeId "E2"; when updatedEmployeeId is null, the body repeats "E1".
            var requestModel = new { firstName, middleName, lastName, deviceAccessAttrs = new { employeeId = updatedEmployeeId ?? employeeId, badgeNumber, passportStatus = active ? PassportStatus.ACTIVE.ToString() : PassportStatus.INACTIVE.ToString() } };
            var responseModel = new { message = string.Empty };
            var method = $"users/{employeeId}";
            ApexClientEventSource.Log.CallingApiMethod($"PATCH: {method}", requestModel, Token);
            var response = await ProcessApiRequestAsync(() =>
            {
                // The PATCH message is created inside the delegate, so every invocation gets its
                // own HttpRequestMessage, because one message cannot be sent twice.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), method)
                {
                    Content = ModelToStringContent(requestModel)
                };
                return ApiHttpClient.SendAsync(request);
            }, responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            if (!string.IsNullOrEmpty(response?.message))
            {
                throw new ApexApiException(response.message);
            }
        }

        public async Task AssignUsersToSiteRuleAsync(string siteRuleId, IReadOnlyCollection<string> addedUserNames, IReadOnlyCollection<string> removedUserNames)
        {
            // Null collections become empty. With added ["A"] and removed ["B"], the body is
            // [{add, employeeId, A}, {remove, employeeId, B}], adds first. When both are null, an
            // empty array is still sent.
            var addedUsers = addedUserNames?.ToArray() ?? new string[] { };
            var removedUsers = removedUserNames?.ToArray() ?? new string[] { };
            var requestModel = addedUsers.Select(user => new { action = "add", identityType = "employeeId", identityId = user }).Concat(removedUsers.Select(user => new { action = "remove", identityType = "employeeId", identityId = user })).ToArray();
            // From each failed member, only reason.message is read.
            var responseModel = new { failedMembers = new[] { new { reason = new { message = string.Empty } } } };
            var method = $"siterules/{siteRuleId}/siterulemembers";
            ApexClientEventSource.Log.CallingApiMethod($"PATCH: {method}", requestModel, Token);
            var response = await ProcessApiRequestAsync(() =>
            {
                // A fresh PATCH message is built for each invocation, as in UpdateUserAsync.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), method)
                {
                    Content = ModelToStringContent(requestModel)
                };
                return ApiHttpClient.SendAsync(request);
            }, responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            // The call throws when at least one failed member has a message. The exception joins
            // the messages of all failed members with ", ", and null messages appear as empty
            // entries.
            if (response?.failedMembers?.Any(x => !string.IsNullOrEmpty(x.reason?.message)) == true)
            {
                throw new ApexApiException(string.Join(", ", response.failedMembers.Select(x => x.reason?.message)));
            }
        }

        public async Task<string> AssignUserToAllocationInstanceAsync(string siteRuleId, string costAllocationInstanceId, string userName)
        {
            // The member type is always "USER", and the user is identified by userName rather than
            // employee id.
            var requestModel = new { costAllocationInstanceId, siteRuleMemberType = "USER", userName };
            var responseModel = new { instanceMemberId = string.Empty, message = string.Empty };
            var method = $"siterules/{siteRuleId}/instancemembers";
            ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, Token);
            var response = await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)), responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            if (!string.IsNullOrEmpty(response?.message))
            {
                throw new ApexApiException(response.message);
            }
            // This id is the value to pass as instanceMemberId when removing the membership later.
            return response.instanceMemberId;
        }

        public async Task RemoveUserFromAllocationInstanceAsync(string siteRuleId, string instanceMemberId)
        {
            var responseModel = new { message = string.Empty };
            // Both ids go into the path, and no body is sent; instanceMemberId is the one
            // AssignUserToAllocationInstanceAsync returned.
            var method = $"siterules/{siteRuleId}/instancemembers/{instanceMemberId}";
            ApexClientEventSource.Log.CallingApiMethod($"DELETE: {method}", null, Token);
            var response = await ProcessApiRequestAsync(() => ApiHttpClient.DeleteAsync(method), responseModel).ConfigureAwait(false);
            ApexClientEventSource.Log.GettingResponse(method, response);
            if (!string.IsNullOrEmpty(response?.message))
            {
                throw new ApexApiException(response.message);
            }
        }

        /// <summary>
        /// Member names are sent as strings through ToString, in query strings and in bodies, so
        /// renaming a member changes the value sent to the API.
        /// </summary>
        private enum PassportStatus
        {
            ACTIVE,
            INACTIVE
        }
    }
}
