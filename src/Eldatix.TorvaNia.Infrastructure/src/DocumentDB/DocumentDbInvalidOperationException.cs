/*
 * Reports rejected documents by pairing each one with its exception, while the base
 * AggregateException receives only the non-null exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public class DocumentDbInvalidOperationException : AggregateException
    {
        /// <summary>
        /// A null badDocuments gives an empty inner exception list, but BadDocuments itself stays
        /// null.
        /// </summary>
        public DocumentDbInvalidOperationException(string message, IEnumerable<(object Document, Exception Exception)> badDocuments)
            : base(message, badDocuments?.Select(x => x.Exception).Where(x => x != null) ?? Enumerable.Empty<Exception>())
        {
            BadDocuments = badDocuments;
        }

        /// <summary>
        /// Pairs each rejected document with the exception raised for it.
        /// </summary>
        public IEnumerable<(object Document, Exception Exception)> BadDocuments { get; }
    }
}
