/*
 * Event view holding arbitrary properties as a name-to-value dictionary.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Events.Contracts.Views
{
    public class DynamicEvent
    {
        public IDictionary<string, object> Properties { get; set; }
    }
}
