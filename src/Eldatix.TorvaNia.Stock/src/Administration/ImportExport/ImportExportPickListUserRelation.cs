/*
 * Pick list user relation for import and export, naming the user by ImportExportUserName.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportPickListUserRelation : PickListUserRelation
        , IIdentifyableType, IRemovableType
    {
        public string ImportExportUserName { get; set; }
    }
}
