/*
 * Defines an OData resource serializer that stores an action name and an access-control provider
 * given by its provider; it overrides no base members, so entities are written by the inherited
 * ODataResourceSerializer logic.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.Application.Security.Contracts;
using System.Net.Http;

namespace Eldatix.TorvaNia.Application
{
    /// <summary>
    /// Holds the action name and access-control provider for entity serialization.
    /// </summary>
    public class AuthorizedEntitySerializer : ODataResourceSerializer
    {
        private const string GetAction = "Get";

        private readonly string _getAction;
        private readonly IAccessControlProvider _accessControlProvider;

        public AuthorizedEntitySerializer(ODataSerializerProvider serializerProvider, IAccessControlProvider accessControlProvider)
            : base(serializerProvider)
        {
            // The two-argument constructor always uses "Get".
            _getAction = GetAction;
            _accessControlProvider = accessControlProvider;
        }

        /// <summary>
        /// Lets callers choose the action name; the provider's three-argument constructor passes
        /// the same value here and to the complex-type serializer.
        /// </summary>
        public AuthorizedEntitySerializer(ODataSerializerProvider serializerProvider, string getAction, IAccessControlProvider accessControlProvider)
            : base(serializerProvider)
        {
            _getAction = getAction;
            _accessControlProvider = accessControlProvider;
        }
    }
}
