using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;

namespace Eldatix.TorvaNia.Infrastructure
{
    public interface IConfigurableRepository
    {
        IRepositoryDecorator RepositoryDecorator { get; set; }
    }
}
