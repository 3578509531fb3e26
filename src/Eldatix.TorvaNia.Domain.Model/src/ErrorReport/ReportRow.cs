/*
 * One report row, stored as a free-form map from name to value.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class ReportRow
    {
        public IDictionary<string, object> Properties { get; set; }
    }
}
