/*
 * Root of a nested report: an identified, named report holding ReportPage items.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class Report
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ICollection<ReportPage> Pages { get; set; }
    }
}
