/*
 * Validates grid settings before add or update. A setting needs a name and a grid name, and each
 * user may own only one setting per name and grid pair. Failures are logged with the current
 * customer id and returned as critical results, and only a passing entity reaches the base entity
 * validation.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Crosscutting;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Settings.Services.Validation
{
  public class GridSettingsValidationService : EntityValidationService<GridSettings>, IGridSettingsValidationService
  {
    private readonly SettingsEventSource _log;

    public GridSettingsValidationService(IGridSettingsRepository repository, SettingsEventSource eventSource) : base(repository, eventSource)
    {
      _log = eventSource;
    }

    protected override EntityValidationResult OnValidateBeforeAddOrUpdate(GridSettings entity, Operation operation)
    {
      // These rules run first, so a critical failure returns without calling the base checks.
      var validationResult = Validate(entity, operation);

      if (validationResult.IsCritical)
      {
        return validationResult;
      }

      return base.OnValidateBeforeAddOrUpdate(entity, operation);
    }

    private EntityValidationResult Validate(GridSettings entity, Operation operation)
    {
      // Whitespace-only values count as missing, here and for the grid name.
      if (string.IsNullOrWhiteSpace(entity.Name))
      {
        _log.GridSettingsNameMustBeSpecified(Thread.CurrentPrincipal.GetCustomerId(), entity, operation);
        return EntityValidationServiceBase.Critical(nameof(ResourceSettingsValidation.MissingName));
      }
      if (string.IsNullOrWhiteSpace(entity.GridName))
      {
        _log.GridSettingsGridNameMustBeSpecified(Thread.CurrentPrincipal.GetCustomerId(), entity, operation);
        return EntityValidationServiceBase.Critical(nameof(ResourceSettingsValidation.MissingGridName));
      }

      // Uniqueness is scoped to the current principal's user name, compared against CreatedBy. The
      // entity's own Id is excluded, so an update that keeps its name passes. For example, if this
      // user already has "Wide" for grid "Orders" under another Id, saving a second "Wide" for
      // "Orders" fails, while the same pair owned by another user does not.
      var userName = Thread.CurrentPrincipal.GetUserName();
      if (Repository.Get().Any(x => x.Id != entity.Id && x.Name == entity.Name && x.GridName == entity.GridName && x.CreatedBy == userName))
      {
        _log.ExistingNameGridNameCombination(Thread.CurrentPrincipal.GetCustomerId(), entity, operation);
        return EntityValidationServiceBase.Critical(nameof(ResourceSettingsValidation.ExistingNameGridNameCombination));
      }
      return EntityValidationServiceBase.Ok();
    }
  }
}
