/*
 * Extension methods that register entity sets and their bound OData actions and functions on a
 * convention model builder. ConfigureAsEntitySet adds GetByIds and DeleteMany and keys the type on
 * IIdentifyableType.Id. ConfigureAsDetailedEntitySet builds on it with CreateErrorReport and
 * DownloadErrorReport, whose parameter names must match the names EntityDetailedController reads.
 * The client variant adds only GetByIds, and the lookup variant adds a key and the Translations
 * function.
 */
using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData.Builder;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;

namespace Eldatix.TorvaNia.Application
{
    public static class ModelBuilderExtensions
    {
        /// <summary>
        /// Configures the identifiable type to use base properties and actions
        /// </summary>
        /// <typeparam name="T"> identifiable type </typeparam>
        /// <param name="modelBuilder"></param>
        /// <param name="entitySetName"></param>
        /// <returns> EntityTypeConfiguration</returns>
        public static EntityTypeConfiguration<T> ConfigureAsEntitySet<T>(this ODataConventionModelBuilder modelBuilder, string entitySetName)
            where T : ComplexType, IIdentifyableType
        {
            // Registers the set and takes its entity type; the same set name is passed to GetByIds
            // below so that its results bind to this set.
            var entityConfig = modelBuilder.EntitySet<T>(entitySetName).EntityType;
            // Parameter for the key expression built below, which amounts to x => x.Id.
            var parameter = Expression.Parameter(typeof(T), "x");

            // Bound to the collection, so it is invoked on the set rather than on one entity;
            // callers may omit includeRestricted.
            var getByIds = entityConfig.Collection.Action("GetByIds");
            getByIds.ReturnsCollectionFromEntitySet<T>(entitySetName);
            getByIds.CollectionParameter<string>("keys");
            getByIds.Parameter<bool>("includeRestricted").Optional();

            var deleteMany = entityConfig.Collection.Action("DeleteMany");
            deleteMany.CollectionParameter<string>("keys");
            deleteMany.Returns<IHttpActionResult>();

            // Builds the key lambda through the interface's Id getter, giving HasKey a Func<T,
            // string> expression.
            entityConfig.HasKey(Expression.Lambda<Func<T, string>>(
               Expression.Property(parameter, typeof(IIdentifyableType).GetMethod("get_Id")), parameter));

            return entityConfig;
        }

        /// <summary>
        /// Configures the detailed entity with all base entity properties and actions
        /// </summary>
        /// <typeparam name="T"> detailed entity type </typeparam>
        /// <param name="modelBuilder"></param>
        /// <param name="entitySetName"></param>
        /// <returns> EntityTypeConfiguration</returns>
        public static EntityTypeConfiguration<T> ConfigureAsDetailedEntitySet<T>(this ODataConventionModelBuilder modelBuilder, string entitySetName)
            where T : ComplexType, IIdentifyableType, new()
        {
            var entityConfig = modelBuilder.ConfigureAsEntitySet<T>(entitySetName);
            // Adds DetailedErrorResponse to the model as a complex type alongside the detailed
            // entity set.
            modelBuilder.AddComplexType(typeof(DetailedErrorResponse));

            var createReport = entityConfig.Collection.Action("CreateErrorReport");
            createReport.Returns<Report>();
            // "ids" must equal the controller's CreateErrorReportIdsParameterName, because the
            // controller reads the value by that key.
            createReport.CollectionParameter<string>("ids");

            // Declared as a function rather than an action, so it is called with GET; both
            // parameters are required, matching DownloadErrorReport(reportId, fileName).
            var downloadReport = entityConfig.Collection.Function("DownloadErrorReport");
            downloadReport.Returns<HttpResponseMessage>();
            downloadReport.Parameter<string>("reportId").Required();
            downloadReport.Parameter<string>("fileName").Required();

            return entityConfig;
        }

        /// <summary>
        /// Configures the client entity to use with app settings etc
        /// </summary>
        /// <typeparam name="T"> client entity type </typeparam>
        /// <param name="modelBuilder"></param>
        /// <param name="entitySetName"></param>
        /// <returns> EntityTypeConfiguration</returns>
        public static EntityTypeConfiguration<T> ConfigureAsClientEntitySet<T>(this ODataConventionModelBuilder modelBuilder, string entitySetName)
            where T : ClientEntity
        {
            // Adds the same GetByIds action as ConfigureAsEntitySet, but no DeleteMany and no
            // explicit key.
            var entityConfig = modelBuilder.EntitySet<T>(entitySetName).EntityType;

            var getByIds = entityConfig.Collection.Action("GetByIds");
            getByIds.ReturnsCollectionFromEntitySet<T>(entitySetName);
            getByIds.CollectionParameter<string>("keys");
            getByIds.Parameter<bool>("includeRestricted").Optional();

            return entityConfig;
        }

        /// <summary>
        /// Configures the lookup entity to use with translation action
        /// </summary>
        /// <param name="modelBuilder"></param>
        /// <param name="entitySetName"></param>
        /// <returns> EntityTypeConfiguration</returns>
        public static EntitySetConfiguration<Lookup> LookupsEntitySet(this ODataConventionModelBuilder modelBuilder, string entitySetName)
        {
            var entityConfig = modelBuilder.EntitySet<Lookup>(entitySetName);
            var lookupConfig = entityConfig.EntityType;

            // Lookups are keyed on Id through a direct lambda.
            lookupConfig.HasKey(t => t.Id);

            // Collection-bound function whose name matches LookupsController.Translations.
            var action = lookupConfig.Collection.Function("Translations");
            action.ReturnsCollection<LookupTranslations>();

            // Returns the entity set configuration, not the entity type that the other methods
            // return.
            return entityConfig;
        }
    }
}
