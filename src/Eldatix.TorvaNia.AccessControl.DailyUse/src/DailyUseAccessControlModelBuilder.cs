/*
 * Builds the OData entity data model for the daily-use access-control API in namespace
 * AccessControl and container Default, with the entity sets UserViews, UserGroupViews and
 * CustomerSettingsView. Three collection-bound actions on UserViews, SendLockedEmail,
 * ResetPassword and ChangePassword, each take required string parameters that must not be null.
 */
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.AccessControl;
using Microsoft.AspNet.OData.Builder;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
    public static class DailyUseAccessControlModelBuilder
    {
        public static IEdmModel GetEdmModel()
        {
            var modelBuilder = new ODataConventionModelBuilder { Namespace = "AccessControl", ContainerName = "Default" };

            var users = modelBuilder.EntitySet<UserView>("UserViews").EntityType.Collection;
            // Each parameter is required and not nullable (what OptionalParameter = false meant before
            // OData 7), so the payload reader refuses a call without one with 400.
            users.Action("SendLockedEmail").Returns<System.Web.Http.IHttpActionResult>().Parameter<string>("userName").Required().Nullable = false;

            var resetPassword = users.Action("ResetPassword").Returns<System.Web.Http.IHttpActionResult>();
            resetPassword.Parameter<string>("userName").Required().Nullable = false;
            resetPassword.Parameter<string>("userEmail").Required().Nullable = false;

            var changePassword = users.Action("ChangePassword").Returns<System.Web.Http.IHttpActionResult>();
            changePassword.Parameter<string>("userId").Required().Nullable = false;
            changePassword.Parameter<string>("userPassword").Required().Nullable = false;

            modelBuilder.EntitySet<UserGroupView>("UserGroupViews");

            // This set name is singular, unlike the plural names of the other sets. OData
            // convention routing matches it by name to CustomerSettingsViewController, so renaming
            // either one breaks the route.
            modelBuilder.EntitySet<CustomerSettingsView>("CustomerSettingsView");

            return modelBuilder.GetEdmModel();
        }
    }
}
