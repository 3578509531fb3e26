/*
 * Adapts the generic bulk-operation runner to Cosmos DB item responses. Each successful
 * ItemResponse becomes an OperationResponse with the item, a success flag and the request-unit
 * charge. A failure becomes an OperationResponse built from its exception.
 */
using System;
using Microsoft.Azure.Cosmos;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public class CosmosBulkOperations<T> : BulkOperations<T, ItemResponse<T>> where T : class
    {
        public CosmosBulkOperations(int operationCount, int operationBatchSize = 8) : base(operationCount, operationBatchSize)
        {
        }

        protected override OperationResponse GetOperationResponse(ItemResponse<T> response, T item)
        {
            return new OperationResponse
            {
                Item = item,
                IsSuccessful = true,
                RequestUnitsConsumed = response.RequestCharge
            };
        }

        protected override OperationResponse GetOperationResponseOnException(Exception ex, T item)
        {
            // A CosmosException keeps the request charge the service billed for the failed call.
            // Any other exception falls through to the base class handling.
            if (ex is CosmosException cosmosException)
            {
                return new OperationResponse
                {
                    Item = item,
                    RequestUnitsConsumed = cosmosException.RequestCharge,
                    IsSuccessful = false,
                    Exception = cosmosException
                };
            }

            return base.GetOperationResponseOnException(ex, item);
        }
    }
}
