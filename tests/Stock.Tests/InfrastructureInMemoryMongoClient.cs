using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Newtonsoft.Json;

namespace Stock.Tests
{
    // In-memory stand-in for one MongoDB collection (097's IMongoClient); only what CustomerMongoRepository calls.
    internal sealed class InfrastructureInMemoryMongoClient : IMongoClient
    {
        /// <summary>
        /// Holds documents of every type; Get and Replace pick them by runtime type.
        /// </summary>
        public readonly List<object> Documents = new List<object>();

        // Reads hand out copies, as documents read from a server are.
        public IQueryable<T> Get<T>() where T : class => Documents.OfType<T>().Select(x => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x))).ToList().AsQueryable();

        /// <summary>
        /// Filters the copies, so the result is detached from the stored document too.
        /// </summary>
        public T FirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : class => Get<T>().FirstOrDefault(predicate);

        /// <summary>
        /// Stores the given instance itself and never refuses a duplicate.
        /// </summary>
        public bool Insert<T>(T data) where T : class
        {
            Documents.Add(data);
            return true;
        }

        public ReplaceResult Replace<T>(T data, Expression<Func<T, bool>> filter) where T : class
        {
            // Only the first document of type T that matches is replaced.
            var index = Documents.FindIndex(x => x is T t && filter.Compile()(t));
            if (index >= 0) Documents[index] = data;
            // The two counts are 1 when a document was replaced and 0 when none matched.
            return new ReplaceResult(true, true, index >= 0 ? 1 : 0, index >= 0 ? 1 : 0, null);
        }

        /// <summary>
        /// Every other member throws, so a repository call that reaches one fails the test rather
        /// than quietly doing nothing.
        /// </summary>
        public DeleteResult DeleteMany<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public DeleteResult DeleteOne<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public List<T> CollectionFind<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public Task<List<T>> CollectionFindAsync<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public Task<T> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class => throw new NotSupportedException();
        public Task<bool> InsertAsync<T>(T data) where T : class => throw new NotSupportedException();
        public void Insert<T>(IEnumerable<T> data) where T : class => throw new NotSupportedException();
        public void InsertAsync<T>(IEnumerable<T> data) where T : class => throw new NotSupportedException();
        public InsertOrReplaceResult InserOrReplace<T>(T data) where T : class, IIdentifyableType => throw new NotSupportedException();
        public ReplaceResult Replace<T>(T data) where T : class, IIdentifyableType => throw new NotSupportedException();
        public Task<ReplaceResult> ReplaceAsync<T>(T data) where T : class, IIdentifyableType => throw new NotSupportedException();
        public Task<ReplaceResult> ReplaceAsync<T>(T data, Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public T FindOneAndDelete<T>(T data) where T : class, IIdentifyableType => throw new NotSupportedException();
        public Task<T> FindOneAndDeleteAsync<T>(T data) where T : class, IIdentifyableType => throw new NotSupportedException();
        public Task<DeleteResult> DeleteOneAsync<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public Task<DeleteResult> DeleteManyAsync<T>(Expression<Func<T, bool>> filter) where T : class => throw new NotSupportedException();
        public void DropCollection<T>() where T : class => throw new NotSupportedException();
        public void DropCollectionAsync<T>() where T : class => throw new NotSupportedException();
    }
}
