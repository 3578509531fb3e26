/*
 * Connects a rule to a site and keeps both ids and names, plus the id of the site-rule link
 * itself.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class SiteRule
    {
        public string SiteRuleId { get; set; }
        public string RuleName { get; set; }
        public string RuleId { get; set; }
        public string SiteId { get; set; }
        public string SiteName { get; set; }

        public override string ToString()
        {
            return $"SiteRule: {RuleName} in {SiteName} ({RuleId} in {SiteId})";
        }
    }
}
