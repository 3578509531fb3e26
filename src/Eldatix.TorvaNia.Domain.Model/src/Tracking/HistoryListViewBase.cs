/*
 * Abstract base for history list entries: which user performed which operation on which entity
 * type, when, and the resulting change descriptions.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.Tracking
{
    public abstract class HistoryListViewBase
    {
        public string Id { get; set; }

        public string EntityType { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public string UserName { get; set; }

        public string Operation { get; set; }

        public IReadOnlyCollection<string> Changes { get; set; }
    }
}
