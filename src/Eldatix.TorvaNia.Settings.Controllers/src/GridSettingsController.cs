/*
 * Exposes GridSettings through the shared EntityController base, which receives the grid settings
 * service and its validation service.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class GridSettingsController : EntityController<GridSettings>
    {
        public GridSettingsController(IGridSettingsService service, IGridSettingsValidationService validationService) : base(service, validationService)
        {
        }
    }
}
