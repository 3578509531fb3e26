using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using static Eldatix.TorvaNia.Security.UserExtensions;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    /// <summary>
    /// Every read and write is scoped to the customer of the current thread principal; items of
    /// one type share the collection of that type.
    /// </summary>
    public abstract class CustomerMongoRepository<T> : ICustomerBulkRepository, ICustomerRepository<T>, IRepository<T>, IReadOnlyRepository<T>
        where T : class, IIdentifyableType, ICustomerType, new()
    {
        protected readonly IMongoClient Client;

        protected CustomerMongoRepository(IMongoClient mongoDbClient)
        {
            Client = mongoDbClient;
        }

        public virtual IQueryable<T> Get()
        {
            // Read once, so the query holds this customer id as a constant.
            int? customerId = GetCustomerId();
            return Client.Get<T>().Where(x => x.CustomerId == customerId);
        }

        public virtual T Get(string id)
        {
            int? customerId = GetCustomerId();
            return Client.FirstOrDefault<T>(x => x.Id == id && x.CustomerId == customerId);
        }

        public virtual void Add(T item)
        {
            item.CustomerId = GetCustomerId();
            Client.Insert(item);
        }

        public virtual bool Update(T item, string id)
        {
            int? customerId = GetCustomerId();
            item.CustomerId = customerId;
            var result = Client.Replace(item, x => x.Id == id && x.CustomerId == customerId);
            return result.IsAcknowledged && result.MatchedCount > 0;
        }

        public virtual bool Delete(string id)
        {
            int? customerId = GetCustomerId();
            var result = Client.DeleteOne<T>(x => x.Id == id && x.CustomerId == customerId);
            return result.IsAcknowledged && result.DeletedCount > 0;
        }

        public int BulkDeleteCustomerData(int customerId)
        {
            int? id = customerId;
            return (int)Client.DeleteMany<T>(x => x.CustomerId == id).DeletedCount;
        }

        protected virtual int GetCustomerId()
        {
            return Thread.CurrentPrincipal.GetCustomerId();
        }
    }
}
