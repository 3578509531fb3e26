/*
 * Validates cost allocation sets for bulk add, update and delete, in base or import/export form,
 * and builds a spreadsheet-named error report for a list of set ids. ValidateBeforeCreateReport is
 * meant to run before CreateErrorReport: it checks that every requested id resolves in the
 * repository. CreateErrorReport then loads each set again and turns it into one report page
 * listing its devices and stocks. The bulk methods cast import/export entries to the base type,
 * forward them to the inherited validation, and cast the result keys back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Resources;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationCostAllocationSetValidationService : CostAllocationSetValidationService, IAdministrationCostAllocationSetValidationService, IManyEntitiesValidationService<CostAllocationSet>, IManyEntitiesValidationService<ImportExportCostAllocationSet>
    {
        public AdministrationCostAllocationSetValidationService(ICostAllocationSetRepository repository, IDeviceRepository deviceRepository, IStockRepository stockRepository, StockEventSource log)
            : base(repository, deviceRepository, stockRepository, log)
        {
        }

        /// <summary>
        /// Expects every id to exist, as checked by ValidateBeforeCreateReport, because each page
        /// reads the loaded set's name and contents. Pages follow the order of ids, and an empty
        /// array gives a report with no pages.
        /// </summary>
        public Report CreateErrorReport(string[] ids)
        {
            CultureInfoHelper.SetCultureInfo();
            // A fresh GUID makes the report id unique on each call, with ".xlsx" appended to it.
            var reportID = Guid.NewGuid().ToString() + ".xlsx";

            return new Report()
            {
                Id = reportID,
                Name = ErrorReportResources.UnableToDeleteCASetDetailerReport,
                Pages = ids.Select(CreateReportPage).ToArray()
            };
        }

        public EntityValidationResult ValidateBeforeCreateReport(String[] ids)
        {
            // A null array fails the check, and an empty one passes because All is true when there
            // are no elements. All stops at the first id with no stored set, and that case is
            // logged and returns a Critical result.
            if (!(ids?.All(SetExists) ?? false))
            {
                StockLog.CannotGenerateReportForNonExistentCASet();

                return Critical("CannotGenerateReportForNonExistentCASet");
            }

            return Ok();
        }

        private ReportPage CreateReportPage(string id)
        {
            // This is a second lookup of the same id, since SetExists already fetched it during
            // validation.
            CostAllocationSet data = Repository.Get(id);
            return new ReportPage()
            {
                Id = id,
                Name = data.Name,
                Sections = new List<ReportSection>()
                {
                    data.Devices.CreateSetsReportSection(),
                    data.Stocks.CreateReportSection(false)
                }
            };
        }

        private bool SetExists(string id)
        {
            return Repository.Get(id) != null;
        }

        public IDictionary<ImportExportCostAllocationSet, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            // Keys are cast back to ImportExportCostAllocationSet, which throws if the base
            // returns a key of another type, so results must be keyed by the entries passed in.
            return base.ValidateBeforeAddMany(entities.Cast<CostAllocationSet>().ToArray()).ToDictionary(x => (ImportExportCostAllocationSet)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationSet, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<CostAllocationSet>().ToArray()).ToDictionary(x => (ImportExportCostAllocationSet)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationSet, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<CostAllocationSet>().ToArray()).ToDictionary(x => (ImportExportCostAllocationSet)x.Key, x => x.Value);
        }

        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeAddMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeUpdateMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}
