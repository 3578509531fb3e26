/*
 * Serializes an OData resource only when the current request may perform the configured action on
 * every authorized-view entry the instance reports; otherwise the resource is dropped. The action
 * name defaults to "Get" and can be set per instance.
 */
using System.Linq;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.Domain.Model;
using System.Net.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Eldatix.TorvaNia.Application.Security.Contracts;

namespace Eldatix.TorvaNia.Application
{
    public class AuthorizedComplexTypeSerializer : ODataResourceSerializer
    {
        private string _getAction;

        public AuthorizedComplexTypeSerializer(ODataSerializerProvider serializerProvider)
            : base(serializerProvider)
        {
            _getAction = "Get";
        }

        public AuthorizedComplexTypeSerializer(
            ODataSerializerProvider serializerProvider, string getAction)
            : base(serializerProvider)
        {
            _getAction = getAction;
        }

        public override ODataResource CreateResource(
            SelectExpandNode selectExpandNode, ResourceContext resourceContext)
        {
            var writeContext = resourceContext.SerializerContext;
            IAuthorizedViewEntity complexValue = resourceContext.ResourceInstance as IAuthorizedViewEntity;
            // Instances that are not IAuthorizedViewEntity skip the check; for the rest, a single
            // denied entry (checked by type name and id) is enough to block the whole resource.
            if (complexValue != null && complexValue.GetAuthorizedViewInfo().Any(authorizedViewInfo => !writeContext.Request.CheckAccess(_getAction, authorizedViewInfo.Type.Name, authorizedViewInfo.Id)))
            {
                // A null resource means nothing is written for this instance.
                return null;
            }
            return base.CreateResource(selectExpandNode, resourceContext);
        }
    }
}
