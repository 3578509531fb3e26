/*
 * Builds the OData EDM model for the settings service under namespace "Settings" and container
 * "Default", declaring one entity set per settings type. By OData routing convention each set name
 * is matched to the controller of the same name, so renaming a set or a controller breaks that
 * route.
 */
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Web.Http;
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public static class SettingsModelBuilder
    {
        public static IEdmModel GetEdmModel()
        {
            return GetImplicitEdmModel();
        }

        private static IEdmModel GetImplicitEdmModel()
        {
            var builder = new Microsoft.AspNet.OData.Builder.ODataConventionModelBuilder {Namespace = "Settings", ContainerName = "Default"};

            builder.EntitySet<GeneralSettingGroup>("GeneralSettingGroup");
            builder.EntitySet<DiagnosticsSettingGroup>("DiagnosticsSettingGroup");
            // CurrentTimeZoneInfo is a complex property marked AutoExpand, so it is included in
            // responses without an explicit $expand.
            builder.EntitySet<GeneralSettings>("GeneralSettings")
                .EntityType.ComplexProperty(x => x.CurrentTimeZoneInfo).AutoExpand = true;
            builder.EntitySet<DiagnosticsSettings>("DiagnosticsSettings");
            builder.EntitySet<CustomerSettings>("CustomerSettings");
            // Declares DeleteMany as an action bound to the GridSettings collection, taking a
            // collection of string keys named "keys".
            builder.EntitySet<GridSettings>("GridSettings").EntityType.Collection.
                Action("DeleteMany").Returns<IHttpActionResult>().CollectionParameter<string>("keys");
            return builder.GetEdmModel();
        }
    }
}
