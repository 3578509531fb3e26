/*
 * Pick list user group relation for import and export, naming the group by its name.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportPickListUserGroupRelation : PickListUserGroupRelation
        , IIdentifyableType, IRemovableType
    {
        public string UserGroupName { get; set; }
    }
}
