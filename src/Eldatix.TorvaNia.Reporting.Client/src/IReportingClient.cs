using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Reporting.Client.Proxies;

namespace Eldatix.TorvaNia.Reporting.Client
{
    public interface IReportingClient
    {
        /// <summary>
        /// Gets the reports whose definitions use any of the given custom fields.
        /// </summary>
        Task<IEnumerable<ReportProxy>> GetReportsWithCustomFieldsAsync(IEnumerable<string> customFieldIds);
    }

    public interface IReportingClientFactory
    {
        IReportingClient Create(string baseUri);
    }

    public class ReportingClientFactory : IReportingClientFactory
    {
        public IReportingClient Create(string baseUri) => new ReportingClient(baseUri);
    }
}
