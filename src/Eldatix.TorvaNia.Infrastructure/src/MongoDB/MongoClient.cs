/*
 * Wraps the MongoDB driver as a generic document store. Each call resolves a collection for T and
 * runs one driver operation on it, reusing the database handle made in the constructor. Replace,
 * delete and InserOrReplace copy the driver's acknowledgement and counts into the project's own
 * result types. Id-based methods filter on Id taken from the passed entity, while expression
 * overloads accept any filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MongoDB.Driver;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.NonSql;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    internal class MongoClient : IMongoClient, INonSqlReadOnlyClient, INonSqlWriteOnlyClient
    {
        private readonly IMongoDatabase _database;
        /// <summary>
        /// Fixed collection name; when null, each entity type maps to a collection of its own (see
        /// GetCollection).
        /// </summary>
        private readonly string _collection;

        /// <summary>
        /// MongoUrl parses the connection string here, so it must be a MongoDB URL; leaving
        /// collection null routes each type by its name.
        /// </summary>
        public MongoClient(string connectionString, string databaseName, string collection = null)
        {
            var client = new global::MongoDB.Driver.MongoClient(MongoClientSettings.FromUrl(new MongoUrl(connectionString)));
            _database = client.GetDatabase(databaseName);
            _collection = collection;
        }

        private IMongoCollection<T> GetCollection<T>()
        {
            // With no fixed collection, the name is the type name lowercased and cut at the
            // generic arity marker: Order gives order and List`1 gives list, so all closed forms
            // of one generic type share a collection.
            var collectioName = _collection ?? new string(typeof(T).Name.ToLower().TakeWhile(c => c != '`').ToArray());
            return _database.GetCollection<T>(collectioName);
        }

        public IQueryable<T> Get<T>() where T : class
        {
            return GetCollection<T>().AsQueryable();
        }

        public List<T> CollectionFind<T>(Expression<Func<T, bool>> filter) where T : class
        {
            return GetCollection<T>().Find(filter).ToList();
        }

        public Task<List<T>> CollectionFindAsync<T>(Expression<Func<T, bool>> filter) where T : class
        {
            return GetCollection<T>().Find(filter).ToListAsync();
        }

        public T FirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return GetCollection<T>().Find(predicate).FirstOrDefault();
        }

        public Task<T> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return GetCollection<T>().Find(predicate).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns true whenever InsertOne returns; a failed write surfaces as the driver's
        /// exception, not as false.
        /// </summary>
        public bool Insert<T>(T data) where T : class
        {
            GetCollection<T>().InsertOne(data);
            return true;
        }

        public async Task<bool> InsertAsync<T>(T data) where T : class
        {
            await GetCollection<T>().InsertOneAsync(data);
            return true;
        }

        public void Insert<T>(IEnumerable<T> data) where T : class
        {
            GetCollection<T>().InsertMany(data);
        }

        /// <summary>
        /// Blocks until InsertManyAsync completes, so the caller gets no task to await; GetResult
        /// rethrows the original exception.
        /// </summary>
        public void InsertAsync<T>(IEnumerable<T> data) where T : class
        {
            GetCollection<T>().InsertManyAsync(data).GetAwaiter().GetResult();
        }
      
        /// <summary>
        /// When no document has data.Id it inserts and reports false with no write counts;
        /// otherwise it replaces and reports true with the driver's matched and modified counts.
        /// </summary>
        public InsertOrReplaceResult InserOrReplace<T>(T data) where T : class, IIdentifyableType
        {
            var filter = Builders<T>.Filter.Eq(s => s.Id, data.Id);
            var currentItem = GetCollection<T>().Find(filter).FirstOrDefault();
            if (currentItem == null)
            {
                GetCollection<T>().InsertOne(data);
                return new InsertOrReplaceResult(false);
            }

            var result = GetCollection<T>().ReplaceOne(filter, data);
            return new InsertOrReplaceResult(true, result.IsAcknowledged,
                result.IsModifiedCountAvailable, result.MatchedCount, result.ModifiedCount, result.UpsertedId);

        }

        /// <summary>
        /// No upsert option is passed, so when no document has this Id nothing changes and
        /// MatchedCount is 0.
        /// </summary>
        public ReplaceResult Replace<T>(T data) where T : class, IIdentifyableType
        {
            var filter = Builders<T>.Filter.Eq(s => s.Id, data.Id);

            var result = GetCollection<T>().ReplaceOne(filter, data);
            return new ReplaceResult(result.IsAcknowledged,
                result.IsModifiedCountAvailable, result.MatchedCount, result.ModifiedCount, result.UpsertedId);
        }

        public async Task<ReplaceResult> ReplaceAsync<T>(T data) where T :class, IIdentifyableType
        {
            var filter = Builders<T>.Filter.Eq(s => s.Id, data.Id);
            var result =await GetCollection<T>().ReplaceOneAsync(filter, data);
            return new ReplaceResult(result.IsAcknowledged,
                result.IsModifiedCountAvailable, result.MatchedCount, result.ModifiedCount, result.UpsertedId);
        }
        
        /// <summary>
        /// Matches on the caller's filter instead of Id, so T need not implement IIdentifyableType.
        /// </summary>
        public ReplaceResult Replace<T>(T data, Expression<Func<T, bool>> filter) where T : class
        {
            var result = GetCollection<T>().ReplaceOne(filter, data);
            return new ReplaceResult(result.IsAcknowledged,
                result.IsModifiedCountAvailable, result.MatchedCount, result.ModifiedCount, result.UpsertedId);
        }

        public async Task<ReplaceResult> ReplaceAsync<T>(T data, Expression<Func<T, bool>> filter) where T : class
        {
            var result = await GetCollection<T>().ReplaceOneAsync(filter, data);
            return new ReplaceResult(result.IsAcknowledged,
                result.IsModifiedCountAvailable, result.MatchedCount, result.ModifiedCount, result.UpsertedId);
        }

        /// <summary>
        /// Returns the document as it was before deletion, or null when no document has that Id.
        /// </summary>
        public T FindOneAndDelete<T>(T data) where T : class, IIdentifyableType
        {
            var filter = Builders<T>.Filter.Eq(s => s.Id, data.Id);
            return GetCollection<T>().FindOneAndDelete(filter);
        }

        public async Task<T> FindOneAndDeleteAsync<T>(T data) where T : class, IIdentifyableType
        {
            var filter = Builders<T>.Filter.Eq(s => s.Id, data.Id);
            return await GetCollection<T>().FindOneAndDeleteAsync(filter);
        }

        public DeleteResult DeleteOne<T>(Expression<Func<T, bool>> filter) where T : class
        {
            var deleteResult = GetCollection<T>().DeleteOne(filter);
            return new DeleteResult(deleteResult.IsAcknowledged, deleteResult.DeletedCount);
        }

        public async Task<DeleteResult> DeleteOneAsync<T>(Expression<Func<T, bool>> filter) where T : class
        {
            var deleteResult = await GetCollection<T>().DeleteOneAsync(filter);
            return new DeleteResult(deleteResult.IsAcknowledged, deleteResult.DeletedCount);
        }
      
        /// <summary>
        /// An always-true filter empties the collection but keeps it and its indexes, unlike
        /// DropCollection.
        /// </summary>
        public DeleteResult DeleteMany<T>(Expression<Func<T, bool>> filter) where T : class
        {
            var deleteResult = GetCollection<T>().DeleteMany(filter);
            return new DeleteResult(deleteResult.IsAcknowledged, deleteResult.DeletedCount);
        }

        public async Task<DeleteResult> DeleteManyAsync<T>(Expression<Func<T, bool>> filter) where T : class
        {
            var deleteResult = await GetCollection<T>().DeleteManyAsync(filter);
            return new DeleteResult(deleteResult.IsAcknowledged, deleteResult.DeletedCount);
        }

        /// <summary>
        /// The name resolves as in every other call, so with a fixed collection this drops that
        /// shared collection whatever T is.
        /// </summary>
        public void DropCollection<T>() where T : class
        {
            _database.DropCollection(GetCollection<T>().CollectionNamespace.CollectionName);
        }

        /// <summary>
        /// Blocks until the drop finishes and hands no task back to the caller.
        /// </summary>
        public void DropCollectionAsync<T>() where T : class
        {
            _database.DropCollectionAsync(GetCollection<T>().CollectionNamespace.CollectionName).GetAwaiter().GetResult();
        }
    }
}
