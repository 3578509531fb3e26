using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Represents the response of the bulk operation performed.
    /// </summary>
    /// <typeparam name="T">Type of the object on which the bulk operation is performed.</typeparam>
    public class BulkOperationsResponse<T>
    {
        /// <summary>
        /// Gets or sets the total time taken to perform all the operations.
        /// </summary>
        /// <value>The total time taken.</value>
        public TimeSpan TotalTimeTaken { get; set; }

        /// <summary>
        /// Gets or sets the total request units consumed for all operations.
        /// </summary>
        /// <value>The total request units consumed.</value>
        public double TotalRequestUnitsConsumed { get; set; }

        /// <summary>
        /// Gets or sets the count of succesful documents.
        /// </summary>
        /// <value>The successful document count.</value>
        public int SuccessfulDocuments { get; set; }

        /// <summary>
        /// Gets or sets the failures, along with the document and the operation exception.
        /// </summary>
        /// <value>The failures.</value>
        public IReadOnlyList<(T Document, Exception Exception)> Failures { get; set; }
    }
}
