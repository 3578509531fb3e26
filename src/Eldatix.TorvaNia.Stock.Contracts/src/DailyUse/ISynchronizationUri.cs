/*
 * Exposes a single base Uri as a read-only property.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public interface ISynchronizationUri
    {
        Uri BaseUri { get; }
    }
}
