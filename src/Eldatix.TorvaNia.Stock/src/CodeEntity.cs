using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Represents Code entity that can be used to look up items.
    /// </summary>
    public class CodeEntity : Entity, ICodeEntity
    {
        public string EntityId { get; set; }

        public string EntityType { get; set; }

        public string Code { get; set; }

        public CodeType CodeType { get; set; }

        public override string ToString()
        {
            // ToString leaves out EntityId and CodeType, so codes of different entities of the
            // same type can print identically.
            return "CodeEntity(Entity=" + EntityType + ", Code=" + Code + ")";
        }
    }
}
