using System.Linq;
using Microsoft.OData.Core;
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.Domain.Model;
using System.Net.Http;
using System.Web.OData;
using System.Web.OData.Formatter.Serialization;
using Eldatix.TorvaNia.Application.Security.Contracts;

namespace Eldatix.TorvaNia.Application
{
    public class AuthorizedComplexTypeSerializer : ODataComplexTypeSerializer
    {
        /// <summary>
        /// Action name passed to CheckAccess; the single-argument constructor uses "Get".
        /// </summary>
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

        /// <summary>
        /// Returns null, so the value is left out, when the caller fails the check for any
        /// referenced object. Graphs that are not IAuthorizedViewEntity, or that list no objects,
        /// are serialized without a check.
        /// </summary>
        public override ODataComplexValue CreateODataComplexValue(
            object graph, IEdmComplexTypeReference complexType, ODataSerializerContext writeContext)
        {
            IAuthorizedViewEntity complexValue = graph as IAuthorizedViewEntity;
            if (complexValue != null && complexValue.GetAuthorizedViewInfo().Any(authorizedViewInfo => !System.Net.Http.HttpRequestMessageExtensions.CheckAccess(writeContext.Request, _getAction, authorizedViewInfo.Type.Name, authorizedViewInfo.Id)))
            {
                return null;
            }
            return base.CreateODataComplexValue(graph, complexType, writeContext);
        }
    }
}
