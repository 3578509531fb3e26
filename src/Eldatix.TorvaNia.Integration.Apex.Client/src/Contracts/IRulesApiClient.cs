using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IRulesApiClient
    {
        Task<string> CreateDispenseRuleAsync(string name, string description, string prompt, bool simpleRule);
        Task<IReadOnlyCollection<string>> GetDispenseRuleAsync(string name);
        Task<IReadOnlyCollection<string>> GetRestrictionAllocationCodeAsync(string ruleId);
        Task<string> CreateRestrictionAllocationCodeAsync(string ruleId, string name, string description);
        Task<IReadOnlyCollection<string>> GetAllocationInstancesAsync(string allocationCodeId, string name);
        Task<string> CreateAllocationInstanceAsync(string allocationCodeId, string name, string number, string description);
        Task DeleteAllocationInstanceAsync(string allocationCodeId, string allocationInstanceId);
        Task<string> AssignRuleToSiteAsync(string ruleId, string siteId, int limit);
        Task<IReadOnlyCollection<SiteRule>> GetDispenseSiteRulesAsync(string siteId);
    }
}
