/*
 * Turns PowerShell output objects into a typed array by unwrapping each BaseObject and casting it
 * to T.
 */
using Eldatix.CD.PowerShell.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;

namespace Eldatix.CD.PowerShell
{
    internal class CollectionCaster<T> : ICollectionCaster
    {
        public object Cast(Collection<PSObject> collection)
            => collection.Select(x => x.BaseObject).Cast<T>().ToArray();
    }
}
