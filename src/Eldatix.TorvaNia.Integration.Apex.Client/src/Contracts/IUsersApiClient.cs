using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IUsersApiClient
    {
        Task<IReadOnlyCollection<User>> GetActiveUsersAsync(string firstNameFilter);
        Task CreateUserAsync(string employeeId, string firstName, string middleName, string lastName, string badgeNumber);
        Task UpdateUserAsync(string employeeId, string firstName, string middleName, string lastName, string badgeNumber, bool active, string updatedEmployeeId = null);
        Task AssignUsersToSiteRuleAsync(string siteRuleId, IReadOnlyCollection<string> addedUserNames, IReadOnlyCollection<string> removedUserNames);
        Task<string> AssignUserToAllocationInstanceAsync(string siteRuleId, string costAllocationInstanceId, string userName);
        Task RemoveUserFromAllocationInstanceAsync(string siteRuleId, string instanceMemberId);
    }
}
