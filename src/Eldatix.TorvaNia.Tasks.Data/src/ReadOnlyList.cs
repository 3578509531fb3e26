using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Eldatix.TorvaNia.Tasks.Data
{
    /// <summary>
    /// A read-only view of a list.
    /// </summary>
    public class ReadOnlyList<T> : ReadOnlyCollection<T>
    {
        public ReadOnlyList(IList<T> list) : base(list)
        {
        }
    }
}
