/*
 * Abstract base that keeps a read-only base Uri supplied by derived constructors.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public abstract class UriProvider
    {
        public Uri BaseUri { get; }

        protected UriProvider(Uri baseUri)
        {
            BaseUri = baseUri;
        }
    }
}
