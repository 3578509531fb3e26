using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// Checks that run before an item assembly is created or picked from. Creation also needs the
    /// caller's authentication. Picking needs only the requested quantity view. Both return an
    /// EntityValidationResult for the caller to inspect.
    /// </summary>
    public interface IAssemblyValidationService
    {
        /// <summary>
        /// Validates if all necessary components are present before the item assembly can be created.
        /// </summary>
        /// <param name="itemId">Id of the item assembly for which to create it.</param>        
        /// <param name="authentication">Authentication info.</param>
        /// <returns>Encapsulated validation result; <see cref="EntityValidationResult.Success" />.</returns>
        EntityValidationResult ValidateBeforeCreate(string itemId, AuthenticationInfo authentication);

        /// <summary>
        /// Validates the assembly and item quantities before the item assembly can be picked from.
        /// </summary>
        /// <param name="assemblyView">Quantity needed of the assembly.</param>
        /// <returns>Encapsulated validation result.</returns>
        EntityValidationResult ValidateBeforePickAssembly(AssemblyQuantityModelView assemblyView);
    }
}
