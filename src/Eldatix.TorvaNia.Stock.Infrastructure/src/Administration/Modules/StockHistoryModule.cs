/*
 * Autofac module that registers the stock history repository, choosing the MongoDB or the
 * DocumentDb implementation from ApplicationConfiguration.UseMongoDb when the module loads. Either
 * implementation is exposed as IStockHistoryRepository and as an ICustomerBulkRepository named
 * "customerBulk", with its lifetime chosen by AddScope from IsPerRequest. RegisterMongoDbClassMaps
 * is static and is not called from Load, so it has to be called separately before StockHistory
 * documents are serialized by the MongoDB driver.
 */
using System.Reflection;
using Autofac;
using MongoDB.Bson.Serialization;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration.DocumentDb;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration.MongoDb;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Module = Autofac.Module;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.Modules
{
    public sealed class StockHistoryModule : Module
    {
        /// <summary>
        /// Read only inside Load, so it must be set before the module is registered with the
        /// builder.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            if (ApplicationConfiguration.UseMongoDb)
            {
                builder
                    .RegisterType<StockHistoryMongoDbRepository>()
                    .As<IStockHistoryRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);
            }
            else
            {
                builder
                    .RegisterType<StockHistoryDocumentDbRepository>()
                    .As<IStockHistoryRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);
            }
        }

        public static void RegisterMongoDbClassMaps()
        {
            MongoSerializationConfig.RegisterSerializers();

            // Class map is required to make the classes work with MongoDB driver
            BsonClassMap.RegisterClassMap<StockHistory>(cm =>
            {
                cm.AutoMap();
                // Stored documents that carry fields StockHistory lacks are read with those fields
                // dropped, not rejected with an error.
                cm.SetIgnoreExtraElements(true);
                // Passes the ignore-extra-elements setting on to class maps of types derived from
                // StockHistory.
                cm.SetIgnoreExtraElementsIsInherited(true);
            });
        }
    }
}
