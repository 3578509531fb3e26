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
    /// Validates the PickListCARelation entities (implemented by PickListCARelationValidationService).
    /// </summary>
    public interface IPickListCARelationValidationService : IEntityValidationService<PickListCARelation>, IManyEntitiesValidationService<PickListCARelation>
    {
    }
}
