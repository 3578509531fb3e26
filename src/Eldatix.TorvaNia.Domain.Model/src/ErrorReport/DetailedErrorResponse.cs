/*
 * Error payload with a message, a criticality flag, a list of ids and a flag marking a detailed
 * report.
 */
namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class DetailedErrorResponse
    {
        public bool IsCritical { get; set; }
        public string Message { get; set; }
        public bool HasDetailedReport { get; set; }
        public string[] Ids { get; set; }
    }
}
