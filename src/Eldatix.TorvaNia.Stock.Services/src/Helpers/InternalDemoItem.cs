using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    /// <summary>
    /// Represents one item with all its related records: assignments, relations, documents, document streams and translations.
    /// </summary>
    public class InternalDemoItem
    {
        public ItemDeviceAssignment DeviceAssignment { get; set; }

        public ICollection<ItemLocationAssignment> LocationAssignments { get; set; }

        public ICollection<SparePartRelation> SparePartRelations { get; set; }

        public Document Document { get; set; }

        /// <summary>
        /// Content of Document as a stream. This holder never opens or disposes it.
        /// </summary>
        public System.IO.Stream DocumentStream { get; set; }

        public ICollection<ItemTranslation> Translations { get; set; }
    }
}
