using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public class DocumentDbInvalidOperationException : AggregateException
    {
        /// <summary>
        /// Pairs each rejected document with the exception raised for it.
        /// </summary>
        public IEnumerable<(object Document, Exception Exception)> BadDocuments { get; }
    }
}
