/*
 * Binds the daily-use synchronization URI contract to UriProvider, handing the base URI to its
 * constructor.
 */
using System;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class SynchronizationUri : UriProvider, ISynchronizationUri
    {
        public SynchronizationUri(Uri baseUri) : base(baseUri)
        {
        }
    }
}
