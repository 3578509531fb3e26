/*
 * Web API assemblies resolver that returns only the fixed set of assemblies given at construction,
 * so type discovery looks nowhere else.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Web.Http.Dispatcher;

namespace Eldatix.TorvaNia.Application.Owin
{
    public sealed class FixedAssembliesResolver : IAssembliesResolver
    {
        private readonly Assembly[] _assemblies;

        public FixedAssembliesResolver(params Assembly[] assemblies)
        {
            _assemblies = assemblies;
        }
        
        public ICollection<Assembly> GetAssemblies()
        {
            // A null array passed explicitly yields an empty collection.
            return _assemblies ?? new Assembly[0];
        }
    }
}
