using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    /// <summary>
    /// Defines a client for interfacing with the ReportingUnit API.
    /// </summary>
    public interface IAssignmentsClient
    {
        /// <summary>
        /// Gets ReportingAssignments.
        /// </summary>
        /// <param name="itemIds">Filter by items.</param>
        /// <param name="deviceIds">Filter by devices.</param>
        /// <returns>ReportingAssignments.</returns>
        Task<IEnumerable<ReportingItemAssignmentsProxy>> GetAsync(string[] itemIds = null, string[] deviceIds = null);
    }

    /// <summary>
    /// Unlike IAssignmentsClient.GetAsync, this call takes no item or device filters and returns
    /// the whole picked items overview.
    /// </summary>
    public interface IPickedItemLocationsClient
    {
        Task<IEnumerable<PickedItemsOverviewProxy>> Get();
    }

}
