/*
 * Fetches an item's most recent pick transactions from a remote reporting endpoint and turns them
 * into pick views. GetPicksAsync builds a JSON query, posts it with a bearer token taken from the
 * current thread's principal, and reads the reply as an array of dynamic records. The query
 * filters on pick events for the item, sorts by newest timestamp, takes the requested count and
 * names the fields to return. Each record becomes a PickView, and GetCostAllocations turns the
 * record's eight numbered cost allocation slots into views.
 */
using System;
using System.Threading.Tasks;
using System.Dynamic;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using System.Net.Http;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Security;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure;
using System.Text;
using Newtonsoft.Json;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class LatestPickService : ILatestPickService
    {
        /// <summary>
        /// Static readonly, so the URI is built once from configuration the first time the class is
        /// used.
        /// </summary>
        private static readonly string TransactionDataEndpoint =
            Configuration.ConnectivitySettings.Instance.AdministrationBaseUri +
            "/Reporting/reports/RawTransactionData/GetData";

        public async Task<IEnumerable<PickView>> GetPicksAsync(string itemId, int numberOfPicks)
        {
            // Property names here become the JSON keys, so renaming one changes the request.
            // Fields lists five fixed columns plus a CaLevelNId/CostAllocationN pair for N from 0
            // to 7, which gives 21 names in total.
            var query = new
            {
                Filters = new Dictionary<string, IEnumerable<object>>()
                {
                    { "EventType.Value", new object[] { new { v = "Pick", d = "Pick" } } },
                    { "ItemTechnicalId", new object[] { new { v = itemId, d = (string)null } } }
                },
                Slice = new Domain.Model.Queries.QuerySlice()
                {
                    Count = numberOfPicks,
                    Field = "TimeStamp",
                    Operation = Domain.Model.Queries.SliceOperation.Take
                },
                Sort = new Domain.Model.Queries.QuerySort()
                {
                    Field = "TimeStamp",
                    Direction = Domain.Model.Queries.SortDirection.Descending
                },
                Fields =
                    new[] { "TimeStamp", "Quantity", "UserFullName", "User", "PhysicalCALevelId" }
                    .Concat(
                        Enumerable.Range(0, 8)
                        .SelectMany(
                            caIndex => new String[] {
                                String.Format("CaLevel{0}Id", caIndex),
                                String.Format("CostAllocation{0}", caIndex)})
                    )
                    .ToArray()
            };

            var serializedQuery = new StringContent(JsonConvert.SerializeObject(query), Encoding.UTF8, "application/json");
            ExpandoObject[] response;

            using (var httpClient = HttpClientProxyFactory.Create())
            {
                //Set request headers
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Thread.CurrentPrincipal.GetToken());

                // A non-success status makes the next line throw, so no records are read.
                var result = await httpClient.PostAsync(TransactionDataEndpoint, serializedQuery).ConfigureAwait(false);
                result.EnsureSuccessStatusCode();

                response = (await result.Content.ReadAsAsync<ExpandoObject[]>().ConfigureAwait(false)).ToArray();
            }
            // Select is lazy, so these casts run only when the caller enumerates the result.
            // Quantity is unboxed as a double and then truncated, so 2.0 becomes 2. User falls
            // back to the User field when UserFullName is null.
            return response.Select(record => new PickView()
            {
                DatePicked = (DateTime)record.GetValueByPath("TimeStamp"),
                Quantity = (int)(double)record.GetValueByPath("Quantity"),
                User = (record.GetValueByPath("UserFullName") ?? record.GetValueByPath("User"))?.ToString(),
                CostAllocation = GetCostAllocations(record).ToArray()
            });
        }

        /// <summary>
        /// Goes through slots 0 to 7 and skips any slot whose level id is null. A slot is marked
        /// physical when its id text matches PhysicalCALevelId. For example, if PhysicalCALevelId
        /// is "12" and CaLevel2Id is "12", slot 2 is marked physical.
        /// </summary>
        private IEnumerable<CostAllocationView> GetCostAllocations(ExpandoObject record)
        {
            var physicalLevelId = record.GetValueByPath("PhysicalCALevelId");

            for (int caIndex = 0; caIndex < 8; caIndex++)
            {
                var caLevelId = record.GetValueByPath(String.Format("CaLevel{0}Id", caIndex));

                if (caLevelId != null)
                {
                    yield return new CostAllocationView()
                    {
                        Name = record.GetValueByPath(String.Format("CostAllocation{0}", caIndex))?.ToString(),
                        IsPhysical = caLevelId?.ToString() == physicalLevelId?.ToString()
                    };
                }
            }
        }
    }
}
