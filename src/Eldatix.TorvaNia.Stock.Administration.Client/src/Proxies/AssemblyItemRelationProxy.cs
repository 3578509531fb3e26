/*
 * Links an assembly id to a member item id with a quantity and a position.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System;

    public class AssemblyItemRelationProxy
    {
        /// <summary>
        /// Id starts as an empty string and Version starts at 1 unless the caller sets them.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        public int Version { get; set; } = 1;

        public string AssemblyId { get; set; }

        public string AssemblyItemId { get; set; }

        public int Quantity { get; set; }

        public string Position { get; set; }
    }
}
