namespace Eldatix.TorvaNia.Infrastructure.Properties
{
    /// <summary>
    /// Bodies of the Cosmos DB stored procedures that DocumentDbClient creates. Each deletes one
    /// batch of documents of the partition and returns a JSON text {"deleted": n, "continuation":
    /// true|false}; continuation is true when the batch stopped before all matching documents were
    /// deleted.
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// Deletes the documents of one type of the customer: (customerId, typeName).
        /// </summary>
        internal const string deleteCustomerEvents2 = @"function deleteCustomerEvents2(customerId, typeName) {
    var query = {
        query: 'SELECT r._self FROM r WHERE r.CustomerId = @customerId AND r.Type = @typeName',
        parameters: [{ name: '@customerId', value: customerId }, { name: '@typeName', value: typeName }]
    };
    deleteBatch(query);
}
" + DeleteBatchFunction;

        /// <summary>
        /// Deletes the documents matching a filter over the alias r: (customerId, filter).
        /// </summary>
        internal const string deleteCustomerData = @"function deleteCustomerData(customerId, filter) {
    var query = { query: 'SELECT r._self FROM r WHERE ' + filter, parameters: [] };
    deleteBatch(query);
}
" + DeleteBatchFunction;

        private const string DeleteBatchFunction = @"
function deleteBatch(query) {
    var collection = getContext().getCollection();
    var response = getContext().getResponse();
    var deleted = 0;

    function done(continuation) {
        response.setBody(JSON.stringify({ deleted: deleted, continuation: continuation }));
    }

    function queryNext(continuationToken) {
        var accepted = collection.queryDocuments(collection.getSelfLink(), query, { continuation: continuationToken }, function (err, documents, options) {
            if (err) throw err;
            deleteNext(documents, 0, options.continuation);
        });
        if (!accepted) done(true);
    }

    function deleteNext(documents, index, continuationToken) {
        if (index >= documents.length) {
            if (continuationToken) queryNext(continuationToken);
            else done(false);
            return;
        }
        var accepted = collection.deleteDocument(documents[index]._self, {}, function (err) {
            if (err) throw err;
            deleted++;
            deleteNext(documents, index + 1, continuationToken);
        });
        if (!accepted) done(true);
    }

    queryNext();
}";
    }
}
