/*
 * Stores and reads documents of one domain type, for one customer, inside a collection that other
 * types can share. Items are wrapped in a DocumentWrap before they are written. Queries filter
 * wrappers on the type name and the customer id, then unwrap the Document. Before each single-item
 * or bulk write, the customer id is taken from the current thread principal and stamped onto the
 * item. Every call goes through the IDocumentDbClient that the factory creates for the collection
 * passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using static Eldatix.TorvaNia.Security.UserExtensions;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public abstract class CustomerDocumentDbRepository<T> : ICustomerBulkRepository, IAsyncCustomerRepository<T>, ICustomerRepository<T>, IRepository<T>, IReadOnlyRepository<T>
        where T : class, IIdentifyableType, ICustomerType, new()
    {
        protected readonly IDocumentDbClient Client;
        /// <summary>
        /// Name of T, compared with each wrapper's Type in every query and passed as the type
        /// filter for bulk deletes.
        /// </summary>
        private readonly string _typeName;

        protected CustomerDocumentDbRepository(IDocumentDbClientFactory clientFactory, string collection)
        {
            Client = clientFactory.Create(collection);
            _typeName = typeof(T).Name;
        }

        public virtual IQueryable<T> Get()
        {
            var result = ((INonSqlReadOnlyClient)Client).Get<DocumentWrap<T>>();
            return FilterUnwrap(result);
        }

        /// <summary>
        /// The customer and type filter is applied before queryExtender runs, so the extender only
        /// shapes results that are already limited to this customer and type. The client starts
        /// reading at continuationToken and returns at most maxPageSize items. The next token is
        /// handed to continuationTokenEnumerated through AsDocumentDbPageQueryable.
        /// </summary>
        public virtual IQueryable<T> Get(string continuationToken, int maxPageSize, Action<string> continuationTokenEnumerated, Func<IQueryable<T>, IQueryable<T>> queryExtender)
        {
            var result = Client.Get<DocumentWrap<T>>(continuationToken, maxPageSize);
            var unwrap = FilterUnwrap(result);

            if (queryExtender != null)
            {
                unwrap = queryExtender(unwrap);
            }
            return unwrap.AsDocumentDbPageQueryable(continuationTokenEnumerated);
        }

        private IQueryable<T> FilterUnwrap(IQueryable<DocumentWrap<T>> result)
        {
            // The customer id is read once into a local, so the query expression captures a plain
            // value.
            var customerId = GetCustomerId();
            return result
                .Where(x => x.Type == _typeName && x.CustomerId == customerId)
                .Select(x => x.Document);
        }

        public virtual T Get(string id)
        {
            // Matches on the composite document id as well as on type and customer. For customer
            // 42 and type Order, id A1 is looked up as 42|Order|A1, provided sanitizing leaves it
            // unchanged. SingleOrDefault yields null when nothing matches and throws when more
            // than one wrapper matches.
            var getResult = ((INonSqlReadOnlyClient)Client).Get<DocumentWrap<T>>()
                .Where(t => t.Id == GetDocumentId(id) && t.Type == _typeName && t.CustomerId == GetCustomerId())
                .AsEnumerable().SingleOrDefault();

            return getResult == null ? null : getResult.Unwrap();
        }

        public virtual void Add(T item)
        {
            // Whatever customer id the caller set is overwritten with the current principal's, so
            // the stored item belongs to that customer.
            item.CustomerId = GetCustomerId();
            ((INonSqlWriteOnlyClient)Client).Insert<DocumentWrap<T>>(item.Wrap());
        }

        public virtual bool Update(T item, string id)
        {
            var customerId = GetCustomerId();
            item.CustomerId = customerId;
            // Replace identifies the document through the wrapped item itself, not through the id
            // argument.
            return Client.Replace(item.Wrap());
        }

        public virtual bool Delete(string id)
        {
            // A missing item returns false without calling the client. The id is sanitized here
            // and again inside GetDocumentId.
            var item = Get(id.SanitizeId());
            if (item == null) return false;
            return Client.DeleteOne(item.Wrap());
        }

        public virtual Task<object> CreateAsync(T item, CancellationToken cancellationToken)
        {
            item.CustomerId = GetCustomerId();
            return Client.CreateAsync(item.Wrap(), cancellationToken);
        }

        /// <summary>
        /// Every item is stamped with the same customer id before wrapping. The client throws if
        /// any document fails, so a returned task only ever yields true.
        /// </summary>
        public virtual Task<bool> BulkUpsertAsync(ICollection<T> items)
        {
            var customerId = GetCustomerId();
            foreach (var item in items) item.CustomerId = customerId;
            var wrappedItems = new List<DocumentWrap<T>>();
            wrappedItems.AddRange(items.Select(i => i.Wrap()));
            return Client.BulkUpsertAsync(wrappedItems);
        }

        public virtual Task<object> PatchAsync(string id, ExpandoObject partialItem, CancellationToken cancellationToken)
        {
            // The partial item is nested under Document, so patch paths point inside the wrapper.
            // For example, {Name: "x"} becomes a replace at /Document/Name. The partition key is
            // the customer id.
            var data = new ExpandoObject();
            ((IDictionary<string, object>)data).Add("Document", partialItem);
            return Client.PatchAsync<DocumentWrap<T>>(GetDocumentId(id), GetCustomerId(), data, cancellationToken);
        }

        protected string GetDocumentId(string id)
        {
            var customerId = GetCustomerId();
            return $"{customerId}|{_typeName}|{id.SanitizeId()}";
        }

        /// <summary>
        /// Overridable, so a subclass can take the customer id from somewhere other than the thread
        /// principal.
        /// </summary>
        protected virtual int GetCustomerId()
        {
            return Thread.CurrentPrincipal.GetCustomerId();
        }

        /// <summary>
        /// Uses the customerId argument, not the principal. All wrappers of this type for that
        /// customer are removed through the client's stored-procedure loop, and the total deleted
        /// is returned.
        /// </summary>
        public int BulkDeleteCustomerData(int customerId)
        {
            return Client.BulkDeleteCustomerData(customerId, _typeName);
        }
    }
}
