/*
 * Links a code of a given CodeType to an entity, named by EntityId and an EntityType string, with
 * an optional version. It reports no authorization entries.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class CodeEntityView : ICodeEntity, IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public int? Version { get; set; }

        public string EntityId { get; set; }
        public string EntityType { get; set; }
        public string Code { get; set; }
        public CodeType CodeType { get; set; }

        /// <summary>
        /// For EntityType Item and Code A1, this returns CodeEntityView(Entity=Item, Code=A1).
        /// </summary>
        public override string ToString()
            => $"CodeEntityView(Entity={EntityType}, Code={Code})";

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new AuthorizedViewInfo[0];
    }
}
