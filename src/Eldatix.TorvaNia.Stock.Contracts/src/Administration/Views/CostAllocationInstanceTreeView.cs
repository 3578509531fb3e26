/*
 * Describes one node of a cost allocation instance tree as a flat row. ParentId points to the
 * parent, and Level and Order are plain integers. Nullable flags for items, users and user groups
 * sit beside the complete state and the access type.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class CostAllocationInstanceTreeView
    {
        public String Id { get; set; }
        public String DefinitionId { get; set; }
        public String DefinitionName { get; set; }
        public CompleteState CompleteState { get; set; }
        public Int32 Level { get; set; }
        public Int32 Order { get; set; }
        public String ParentId { get; set; }
        public String LevelId { get; set; }
        public Boolean? HasItems { get; set; }
        public Boolean? HasUsers { get; set; }
        public Boolean? HasUserGroups { get; set; }
        public AccessType AccessType { get; set; }
        public Boolean? AllowCustomValue { get; set; }
    }
}
