/*
 * Declares a non-generic cast entry point, so code that picks the element type only at run time
 * can call a CollectionCaster<T> it creates through reflection.
 */
namespace Eldatix.CD.PowerShell.Interfaces
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    internal interface ICollectionCaster
    {
        object Cast(Collection<PSObject> collection);
    }
}
