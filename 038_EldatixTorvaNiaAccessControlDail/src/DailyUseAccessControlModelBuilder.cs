using Microsoft.OData.Edm;
using Eldatix.TorvaNia.AccessControl;
using Microsoft.AspNet.OData.Builder;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
    public static class DailyUseAccessControlModelBuilder
    {
        public static IEdmModel GetEdmModel()
        {
            // Bound actions are called by namespace-qualified name, such as
            // AccessControl.ResetPassword, so changing Namespace changes the URLs clients use.
            var modelBuilder = new ODataConventionModelBuilder { Namespace = "AccessControl", ContainerName = "Default" };

            // The actions below are bound to the whole UserViews collection, not to a single user.
            var users = modelBuilder.EntitySet<UserView>("UserViews").EntityType.Collection;
            // Required() makes each parameter required in the model.
            users.Action("SendLockedEmail").Returns<System.Web.Http.IHttpActionResult>().Parameter<string>("userName").Required();

            var resetPassword = users.Action("ResetPassword").Returns<System.Web.Http.IHttpActionResult>();
            resetPassword.Parameter<string>("userName").Required();
            resetPassword.Parameter<string>("userEmail").Required();

            var changePassword = users.Action("ChangePassword").Returns<System.Web.Http.IHttpActionResult>();
            changePassword.Parameter<string>("userId").Required();
            changePassword.Parameter<string>("userPassword").Required();

            // The entity set name matches CustomerSettingsViewController, which OData convention
            // routing relies on.
            modelBuilder.EntitySet<CustomerSettingsView>("CustomerSettingsView");

            return modelBuilder.GetEdmModel();
        }
    }
}
