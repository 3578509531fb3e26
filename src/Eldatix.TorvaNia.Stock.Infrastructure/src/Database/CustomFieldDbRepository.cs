using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CustomFieldDbRepository : ChangeTrackingEntityDbRepository<CustomField>, ICustomFieldRepository
  {
    public CustomFieldDbRepository(DbContext dataContext)
        : base(dataContext)
    {
    }

    public override string GetId()
    {
      string id = null;
      // The sequence name is built from the type name, which gives Stock.CustomFieldSequence.
      string name = typeof(CustomField).Name;

      // Since we use our own sequences on the field id column, the base check
      // with the HasSequenceId fails (sequences with underscores in db table name)
      // instead we check explicitly whether the id exists.
      do
      {
        // Each pass draws a fresh number and blocks until it arrives. For example, 42 becomes
        // CF42, and the loop repeats only while that id already exists.
        var number = DbContext.Database.SqlQuery<int>("SELECT NEXT VALUE FOR Stock." + name + "Sequence;").SingleAsync().Result;
        id = string.Format("CF{0}", number);
      } while (Get().Where(x => x.Id == id).Select(x => x.Id).SingleOrDefault() != null);

      return id;
    }
  }
}
