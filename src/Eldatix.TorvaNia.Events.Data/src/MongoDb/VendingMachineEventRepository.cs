/*
 * Specializes CustomerMongoEventRepository for VendingMachineEvent as
 * IVendingMachineEventRepository; adds no members and hands the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class VendingMachineEventRepository : CustomerMongoEventRepository<VendingMachineEvent>, IVendingMachineEventRepository
    {
        public VendingMachineEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
