/*
 * Overview row for one serialized instance of an item. It holds status, service dates and
 * triggers, remaining pick time and pick count, loan end, tool life and custom fields.
 * Authorization is keyed on the parent item through ItemId.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class SerializedItemInstanceOverview : IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string SerialNumber { get; set; }
        public SerializedInstanceStatus? InstanceStatus { get; set; }
        public bool HasService { get; set; }
        public DateTimeOffset? TargetServiceDate { get; set; }
        public DateTimeOffset? ServiceIntervalEnds { get; set; }
        public DateTimeOffset? ServiceTriggerDate { get; set; }
        public TimeSpecification PickedRemaining { get; set; }
        public int? NumOfPicksRemaining { get; set; }
        public DateTimeOffset? LastService { get; set; }
        public DateTimeOffset? LoanTimeEnds { get; set; }
        public bool IsAssembly { get; set; }

        /// <summary>
        /// A tool life definition beside a nullable consumed amount; these are separate values, and
        /// nothing here relates them.
        /// </summary>
        public ToolLifeDefinition ToolLife { get; set; }
        public int? ToolLifeConsumed { get; set; }

        public ICollection<CustomFieldValueView> CustomFields { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
        }
    }
}
