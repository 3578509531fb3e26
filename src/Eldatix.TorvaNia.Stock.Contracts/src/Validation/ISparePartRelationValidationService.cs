using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the SparePartRelation entities (implemented by SparePartRelationValidationService).
    /// </summary>
    public interface ISparePartRelationValidationService : IEntityValidationService<SparePartRelation>, IManyEntitiesValidationService<SparePartRelation>
    {
        IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportSparePartRelation> entities);

        IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportSparePartRelation> entities);

        IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportSparePartRelation> entities);
    }
}
