/*
 * Validates requests that touch the current customer's stock optimization: reading, starting,
 * updating, patching, deleting and fetching overviews. Five entry points first run a shared
 * settings check (feature flag plus a valid HTTP optimization URL) and stop on a critical result.
 * Several then look up the customer's single optimization task in the task service and require
 * that it exists, that it is absent, or that it is no longer running. Each result comes from the
 * base class's Ok and Critical helpers with a short string code. Most failures are also logged
 * with the customer id read from the thread principal.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class StockOptimizationValidationService : EntityValidationServiceBase, IStockOptimizationValidationService
    {
        private readonly ITasksService _tasksService;
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IItemDeviceAssignmentValidationService _deviceAssignmentValidationService;
        private readonly IStockOptimizationSnapshotInfoRepository _optimizationRepository;
        private readonly StockEventSource _log;
        /// <summary>
        /// Start accepts only these exact time periods. 90 passes, while 45 or 365 fail because the
        /// check is membership, not a range.
        /// </summary>
        private static readonly int[] TimePeriodValues = { 30, 60, 90, 120, 180 };

        public StockOptimizationValidationService(ITasksService tasksService,
            IGeneralSettingsService generalSettingsService,
            IItemDeviceAssignmentValidationService deviceAssignmentValidationService,
            IStockOptimizationSnapshotInfoRepository stockOptimizationRepository,
            StockEventSource log)
        {
            _tasksService = tasksService;
            _generalSettingsService = generalSettingsService;
            _deviceAssignmentValidationService = deviceAssignmentValidationService;
            _optimizationRepository = stockOptimizationRepository;
            _log = log;
        }

        /// <summary>
        /// Unlike the other entry points, this returns the settings result unchanged rather than
        /// turning a non-critical result into Ok.
        /// </summary>
        public EntityValidationResult ValidateBeforeGet()
        {
            return ValidateCustomerSettings();
        }

        public EntityValidationResult ValidateBeforeUpdate()
        {
            var customerSettingsValidationResult = ValidateCustomerSettings();
            if (customerSettingsValidationResult.IsCritical)
            {
                return customerSettingsValidationResult;
            }

            // An update needs an existing task for this customer. It also needs the repository to
            // report a result for that task, keyed by the task id as a string.
            var currentTask = GetCurrentOptimizationTask();
            if (currentTask == null)
            {
                _log.StockOptimizationNotFound(Thread.CurrentPrincipal.GetCustomerId(), Operation.Get.ToString());
                return Critical("StockOptimizationTaskNotFound");
            }

            var resultAvailable = _optimizationRepository.IsResultAvailable(currentTask.Id.ToString());
            if (!resultAvailable)
            {
                return Critical("StockOptimizationResultNotReady");
            }

            return Ok();
        }

        public IDictionary<ExpandoObject, EntityValidationResult> ValidateBeforePatchMany(IReadOnlyCollection<ExpandoObject> expandoObjects)
        {
            // Each patch object maps to its own result. ExpandoObject does not override equality,
            // so the keys are distinct references, and passing the same instance twice makes
            // ToDictionary throw.
            return expandoObjects.ToDictionary(x => x, expandoObject =>
            {
                IDictionary<string,object> eo = expandoObject;
                // A missing key, a null value, and text that is empty or whitespace all count as a
                // missing id. The log receives an empty string when the key is absent.
                if (!eo.ContainsKey("Id") || string.IsNullOrWhiteSpace(eo["Id"]?.ToString()))
                {
                    _log.InvalidEntityId(eo.ContainsKey("Id") ? eo["Id"]?.ToString() : string.Empty);
                    return Critical("MissingEntityId");
                }

                // Optional fields are checked in a fixed order, and the first bad one decides the
                // result. Parsing ignores case, and Enum.TryParse also accepts numeric text such
                // as "7" even when no member has that value.
                if (eo.ContainsKey("ItemClassification"))
                {
                    if (!Enum.TryParse(eo["ItemClassification"]?.ToString(), true, out ItemClassification _))
                    {
                        _log.InvalidValueForStockOptimizationPatch(Thread.CurrentPrincipal.GetCustomerId(),
                            eo["ItemClassification"]?.ToString(), "ItemClassification", eo["Id"]?.ToString());
                        return Critical("InvalidItemClassificationValue");
                    }
                }

                if (eo.ContainsKey("OrderPoint"))
                {
                    // The value is judged by its text. A boxed int or the string "12" passes, and
                    // so does a negative such as "-3", since only parseability is checked. "12.5",
                    // null, and anything beyond int range fail.
                    if (!int.TryParse(eo["OrderPoint"]?.ToString(), out _))
                    {
                        _log.InvalidValueForStockOptimizationPatch(Thread.CurrentPrincipal.GetCustomerId(),
                            eo["OrderPoint"]?.ToString(), "OrderPoint", eo["Id"]?.ToString());
                        return Critical("InvalidOrderPoint");
                    }
                }

                if (eo.ContainsKey("MaxQuantity"))
                {
                    if (!int.TryParse(eo["MaxQuantity"]?.ToString(), out _))
                    {
                        _log.InvalidValueForStockOptimizationPatch(Thread.CurrentPrincipal.GetCustomerId(),
                            eo["MaxQuantity"]?.ToString(), "MaxQuantity", eo["Id"]?.ToString());
                        return Critical("InvalidMaxQuantity");
                    }
                }

                if (eo.ContainsKey("MinQuantity"))
                {
                    if (!int.TryParse(eo["MinQuantity"]?.ToString(), out _))
                    {
                        _log.InvalidValueForStockOptimizationPatch(Thread.CurrentPrincipal.GetCustomerId(),
                            eo["MinQuantity"]?.ToString(), "MinQuantity", eo["Id"]?.ToString());
                        return Critical("InvalidMinQuantity");
                    }
                }

                return Ok();
            });
        }

        public (IDictionary<Item, EntityValidationResult>,
            IDictionary<ItemDeviceAssignment, EntityValidationResult>)
            ValidateBeforePatchMany(IReadOnlyCollection<Item> items,
                IReadOnlyCollection<ItemDeviceAssignment> itemDeviceAssignments)
        {
            // Items always validate as Ok. Only the device assignments are really checked, by
            // delegating to the assignment validation service, and both maps are returned
            // together.
            var itemsValidation = items.ToDictionary(x => x, x => Ok());
            IDictionary<ItemDeviceAssignment, EntityValidationResult> assignmentsValidation = 
                _deviceAssignmentValidationService.ValidateBeforeUpdateMany(itemDeviceAssignments);

            return (itemsValidation, assignmentsValidation);
        }

        public EntityValidationResult ValidateBeforeUpdateDetail(UpdateOptimizationDetailView detailView)
        {
            // Zero is allowed; only a negative safety stock is rejected.
            if (detailView.SafetyStock < 0)
            {
                return Critical("StockOptimizationInvalidSafetyStockValue");
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeStart(StockOptimizationParams optimizationParams)
        {
            var customerSettingsValidationResult = ValidateCustomerSettings();
            if (customerSettingsValidationResult.IsCritical)
            {
                return customerSettingsValidationResult;
            }

            // The null check comes after the settings check, so with the feature off a null
            // payload reports the settings failure instead.
            if (optimizationParams == null)
            {
                _log.CannotProcessNullEntity(Operation.Post);
                return Critical("NullEntity");
            }

            if (!TimePeriodValues.Contains(optimizationParams.TimePeriod))
            {
                _log.InvalidStockOptimizationParam(Thread.CurrentPrincipal.GetCustomerId(), "Start", "Time period", optimizationParams.TimePeriod.ToString());
                return Critical("StockOptimizationIncorrectTimePeriod");
            }

            // Both ends are inclusive: 0 and 100 pass, -1 and 101 fail.
            if (optimizationParams.ServiceLevel < 0 || optimizationParams.ServiceLevel > 100)
            {
                _log.InvalidStockOptimizationParam(Thread.CurrentPrincipal.GetCustomerId(), "Start", "Service level", optimizationParams.ServiceLevel.ToString());
                return Critical("StockOptimizationIncorrectServiceLevel");
            }

            // A null collection and an empty one are both rejected; the individual days are not
            // inspected.
            if (optimizationParams.OrderingDays == null || !optimizationParams.OrderingDays.Any())
            {
                _log.MissingDaysInStockOptimization(Thread.CurrentPrincipal.GetCustomerId(), "Start");
                return Critical("StockOptimizationMissingOrderingDays");
            }

            // Starting is refused while any task for this customer exists, whatever its state.
            var currentTask = GetCurrentOptimizationTask();
            if (currentTask != null)
            {
                _log.StockOptimizationOldTaskExists(Thread.CurrentPrincipal.GetCustomerId(), "Start");
                return Critical("StockOptimizationTaskFound");
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeDelete()
        {
            var customerSettingsValidationResult = ValidateCustomerSettings();
            if (customerSettingsValidationResult.IsCritical)
            {
                return customerSettingsValidationResult;
            }

            var currentTask = GetCurrentOptimizationTask();
            if (currentTask != null)
            {
                // Deletion is blocked only while the task is in a state other than Successful or
                // Exception. With no task at all, deletion passes.
                var state = _tasksService.State(currentTask.Id);
                if (state.TaskStatus != Tasks.Contracts.TaskStatus.Successful &&
                    state.TaskStatus != Tasks.Contracts.TaskStatus.Exception)
                {
                    _log.RunningTaskFoundInStockOptimization(Thread.CurrentPrincipal.GetCustomerId(), "Start");
                    return Critical("StockOptimizationRunningTaskFound");
                }
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeGetOverview(string snapshotId)
        {
            var customerSettingsValidationResult = ValidateCustomerSettings();
            if (customerSettingsValidationResult.IsCritical)
            {
                return customerSettingsValidationResult;
            }

            // Here the caller's snapshot id goes straight to the repository, whereas the update
            // path uses the current task's id.
            var resultAvailable = _optimizationRepository.IsResultAvailable(snapshotId);
            if (!resultAvailable)
            {
                return Critical("StockOptimizationResultNotReady");
            }
            return Ok();
        }

        private EntityValidationResult ValidateCustomerSettings()
        {
            CustomerSettingsGroup settings = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings;
            if (settings.AllowStockOptimization != true)
            {
                _log.StockOptimizationDisabledForCustomer(Thread.CurrentPrincipal.GetCustomerId(), nameof(ValidateBeforeStart));
                return Critical(nameof(_log.StockOptimizationDisabledForCustomer));
            }

            // This checks StockOptimizationUri rather than the simulation URI, and it reports the
            // code StockOptimizationInvalidUrl.
            if (!UrlHelper.IsHttpUrlValid(settings.StockOptimizationUri))
            {
                _log.StockOptimizationUrlIsNotValid(Thread.CurrentPrincipal.GetCustomerId(), nameof(ValidateBeforeStart),
                    settings.StockOptimizationUri);
                return Critical("StockOptimizationInvalidUrl");
            }

            return Ok();
        }

        private TaskEntry GetCurrentOptimizationTask()
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            // SingleOrDefault returns null when nothing matches. It throws
            // InvalidOperationException if the customer has more than one task with this name, so
            // every caller relies on there being at most one.
            return _tasksService.Get()
                            .SingleOrDefault(x => x.Name == RunnableTasks.StockOptimization.ToString() && x.CustomerId == customerId);
        }
    }
}
