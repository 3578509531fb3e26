/*
 * Turns PowerShell output objects into a lazily evaluated sequence of T, where each null entry
 * becomes default(T) and each other entry's base object is cast to T when the sequence is
 * enumerated.
 */
namespace Eldatix.CD.PowerShell
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;

    using Eldatix.CD.PowerShell.Resources;

    internal class CollectionCaster<T> : ICollectionCaster
    {
        public object Cast(Collection<PSObject> collection)
        {
            return collection.Select(x => x == null ? default(T) : (T) x.BaseObject);
        }
    }
}
