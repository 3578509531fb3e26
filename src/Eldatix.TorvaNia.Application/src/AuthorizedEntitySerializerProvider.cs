/*
 * Hands out access-checking serializers for OData entity and complex types and falls back to the
 * default provider for every other type. One instance of each serializer is built in the
 * constructor and reused, and the provider passes itself in so nested types also resolve through
 * it. The optional getAction goes to both serializers; without it the complex serializer checks
 * "Get".
 */
using System;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.OData.Edm;
using Eldatix.TorvaNia.Application.Security.Contracts;

namespace Eldatix.TorvaNia.Application
{
    public class AuthorizedEntitySerializerProvider : DefaultODataSerializerProvider
    {
        private readonly AuthorizedEntitySerializer _authorizedEntitySerializer;
        private readonly AuthorizedComplexTypeSerializer _authorizedComplexTypeSerializer;

        public AuthorizedEntitySerializerProvider(IServiceProvider rootContainer, IAccessControlProvider accessControlProvider)
            : base(rootContainer)
        {
            _authorizedEntitySerializer = new AuthorizedEntitySerializer(this, accessControlProvider);
            _authorizedComplexTypeSerializer = new AuthorizedComplexTypeSerializer(this);
        }

        public AuthorizedEntitySerializerProvider(IServiceProvider rootContainer, string getAction, IAccessControlProvider accessControlProvider)
            : base(rootContainer)
        {
            _authorizedEntitySerializer = new AuthorizedEntitySerializer(this, getAction, accessControlProvider);
            _authorizedComplexTypeSerializer = new AuthorizedComplexTypeSerializer(this, getAction);
        }

        public override ODataEdmTypeSerializer GetEdmTypeSerializer(IEdmTypeReference edmType)
        {
            if (edmType.IsEntity())
            {
                return _authorizedEntitySerializer;
            }
            if (edmType.IsComplex())
            {
                return _authorizedComplexTypeSerializer;
            }

            // Entity is tested before complex; anything else, such as primitives or collections,
            // gets the default serializer.
            return base.GetEdmTypeSerializer(edmType);
        }
    }
}
