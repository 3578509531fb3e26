using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using global::MongoDB.Driver;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.NonSql;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    /// <summary>
    /// Document store over one MongoDB database (implemented by MongoClient).
    /// </summary>
    public interface IMongoClient
    {
        IQueryable<T> Get<T>() where T : class;

        List<T> CollectionFind<T>(Expression<Func<T, bool>> filter) where T : class;

        Task<List<T>> CollectionFindAsync<T>(Expression<Func<T, bool>> filter) where T : class;

        T FirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : class;

        Task<T> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class;

        bool Insert<T>(T data) where T : class;

        Task<bool> InsertAsync<T>(T data) where T : class;

        void Insert<T>(IEnumerable<T> data) where T : class;

        void InsertAsync<T>(IEnumerable<T> data) where T : class;

        InsertOrReplaceResult InserOrReplace<T>(T data) where T : class, IIdentifyableType;

        ReplaceResult Replace<T>(T data) where T : class, IIdentifyableType;

        Task<ReplaceResult> ReplaceAsync<T>(T data) where T : class, IIdentifyableType;

        ReplaceResult Replace<T>(T data, Expression<Func<T, bool>> filter) where T : class;

        Task<ReplaceResult> ReplaceAsync<T>(T data, Expression<Func<T, bool>> filter) where T : class;

        T FindOneAndDelete<T>(T data) where T : class, IIdentifyableType;

        Task<T> FindOneAndDeleteAsync<T>(T data) where T : class, IIdentifyableType;

        DeleteResult DeleteOne<T>(Expression<Func<T, bool>> filter) where T : class;

        Task<DeleteResult> DeleteOneAsync<T>(Expression<Func<T, bool>> filter) where T : class;

        DeleteResult DeleteMany<T>(Expression<Func<T, bool>> filter) where T : class;

        Task<DeleteResult> DeleteManyAsync<T>(Expression<Func<T, bool>> filter) where T : class;

        void DropCollection<T>() where T : class;

        void DropCollectionAsync<T>() where T : class;
    }

    public interface IMongoDbClientFactory
    {
        IMongoClient Create(string collectionName);
    }
}
