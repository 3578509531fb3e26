/*
 * Associates a Code and its CodeType with another entity identified by EntityId plus EntityType;
 * ToString shows the entity type and the code but not the id.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseCodeEntity : DailyUseEntity, ICodeEntity {
        public string EntityId { get; set; }
        public string EntityType { get; set; }
        public string Code { get; set; }
        public CodeType CodeType { get; set; }

        public override string ToString() {
            return $"DailyUseCodeEntity(Entity={EntityType}, Code={Code})";
        }
    }
}
