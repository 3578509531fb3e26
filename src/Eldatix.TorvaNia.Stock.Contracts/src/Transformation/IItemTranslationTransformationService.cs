using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Transformation
{
    /// <summary>
    /// Converts item translations between the client form (culture code and text) and the stored form.
    /// </summary>
    public interface IItemTranslationTransformationService
    {
        ItemTranslation Transform(ClientItemTranslation itemTranslation);

        IQueryable<ClientItemTranslation> Transform(IQueryable<ItemTranslation> translations);
    }
}
