/*
 * Specializes CustomerMongoEventRepository for WithdrawEvent as IWithdrawEventRepository, adding
 * no members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class WithdrawEventRepository : CustomerMongoEventRepository<WithdrawEvent>, IWithdrawEventRepository
    {
        public WithdrawEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
