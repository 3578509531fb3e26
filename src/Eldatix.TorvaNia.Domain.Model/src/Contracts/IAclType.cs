using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model
{
    public interface IAclType
    {
        AclType Type { get; set; }

        string Name { get; set; }
    }
}
