/*
 * Turns on Swagger documentation and its UI for the Web API configuration, describing OData routes
 * through the OData provider under a single v1 version.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Swashbuckle.Application;
using Swashbuckle.OData;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public static class SwaggerConfig
    {
        public static void Register(HttpConfiguration httpConfig)
        {
            httpConfig
                .EnableSwagger(
                    docsConfig =>
                    {
                        docsConfig.ResolveConflictingActions(x => x.FirstOrDefault());
                        docsConfig.RootUrl(req => new System.Uri(req.RequestUri, "/StockDailyUse/").ToString());
                        docsConfig.SingleApiVersion("v1", "Stock Daily Use API");
                        docsConfig.CustomProvider(defaultProvider => new ODataSwaggerProvider(defaultProvider, docsConfig, httpConfig));
                        // Full names keep same-named types in different namespaces, such as the
                        // two StorageModule types used here, from clashing.
                        docsConfig.UseFullTypeNameInSchemaIds();
                        docsConfig.DescribeAllEnumsAsStrings(camelCase: false);
                    })
                .EnableSwaggerUi(_ => { });
        }
    }
}
