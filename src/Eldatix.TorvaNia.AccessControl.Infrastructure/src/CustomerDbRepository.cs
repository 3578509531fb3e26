/*
 * Reads, adds and updates customer records directly through an Entity Framework DbContext, and
 * writes a change-log entry after each successful update. Update loads the stored customer by key
 * and copies the editable fields from the incoming item inside TrackChange, which then saves.
 * TrackChange takes a snapshot of the entity's original values before the save and of its current
 * values after it. It passes both snapshots to ChangeTracking along with the calling member's
 * name, the current user and the time. Get returns either the live database set or an in-memory
 * copy of all rows, depending on whether a license provider was supplied.
 */
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json.Serialization;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Installation;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class CustomerDbRepository : ICustomerRepository
    {
        private readonly DbContext _context;

        /// <summary>
        /// Optional. Get only checks whether it is null, to choose between a database query and an
        /// in-memory one.
        /// </summary>
        private readonly ICustomerLicenseProvider _customerLicenseProvider;

        public CustomerDbRepository(DbContext context, ICustomerLicenseProvider customerLicenseProvider = null)
        {
            _context = context;
            _customerLicenseProvider = customerLicenseProvider;
        }

        public virtual IQueryable<Customer> Get()
        {
            var itemSet = _context.Set<Customer>();

            // With a provider, AsEnumerable loads every customer row and AsQueryable wraps that
            // list, so later filters run in memory rather than in SQL. Without a provider, callers
            // compose queries against the database set.
            return _customerLicenseProvider == null ? itemSet : itemSet.AsEnumerable().AsQueryable();
        }

        public virtual void Add(Customer item)
        {
            _context.Set<Customer>().Add(item);
            // Saves at once, so each Add commits on its own. No change-log entry is written here,
            // unlike in Update.
            _context.SaveChanges();
        }

        public virtual Customer Update(int id, Customer item)
        {
            var actual = _context.Set<Customer>().FirstOrDefault(c => c.Id == id);
            // An unknown id returns null without saving or tracking anything.
            if (actual == null) return actual;

            // The field copy runs inside TrackChange so the original-value snapshot is taken
            // before SaveChanges resets the original values to the new ones.
            TrackChange(actual, () =>
            {
                actual.BrandId = item.BrandId;
                actual.Name = item.Name;
                actual.Secret = item.Secret;
                actual.IsDisabled = item.IsDisabled;
                actual.InstallationType = item.InstallationType;
                actual.DistributorId = item.DistributorId;
                actual.CountryCode = item.CountryCode;
                actual.IsMaxOfflineTimeEnabled = item.IsMaxOfflineTimeEnabled;
                actual.MaxOfflineTime = item.MaxOfflineTime;
                actual.IsTrial = item.IsTrial;
                actual.TrialExpiration = item.TrialExpiration;
                actual.MessageToCustomer = item.MessageToCustomer;
                actual.CloudBaseUrl = item.CloudBaseUrl;
                actual.ApexClientId = item.ApexClientId;
                actual.ApexSecret = item.ApexSecret;
                actual.MaxCountOfDevices = item.MaxCountOfDevices;
                actual.MaxCountOfCloudDevices = item.MaxCountOfCloudDevices;
                actual.MaxCountOfAllDevices = item.MaxCountOfAllDevices;

                // Marking the entry Modified makes SaveChanges write the row even when no field
                // differs, so the lambda normally returns true and the change is logged.
                _context.Entry(actual).State = EntityState.Modified;
                return _context.SaveChanges() > 0;
            }, true);

            return actual;
        }

        /// <summary>
        /// Shared by all instances. It converts entity snapshots into ExpandoObject form for the
        /// change log.
        /// </summary>
        private static readonly ObjectDeepCopier ObjectDeepCopier = new ObjectDeepCopier(new SimpleEntityContractResolver());

        /// <summary>
        /// Runs dbActionMethod, and records before and after snapshots only when it returns true.
        /// The compiler fills callerMethodName with the calling member, which is Update here.
        /// </summary>
        protected bool TrackChange(Customer entity, System.Func<bool> dbActionMethod, bool hasInitialState = true, bool hasNewState = true, [CallerMemberName] string callerMethodName = null)
        {
            ExpandoObject initialState = null;
            if (hasInitialState)
                initialState = ObjectDeepCopier.Copy<ExpandoObject>((Customer)_context.Entry(entity).OriginalValues.ToObject());

            var result = dbActionMethod.Invoke();

            if (result)
            {
                ExpandoObject newState = null;
                if (hasNewState)
                    newState = ObjectDeepCopier.Copy<ExpandoObject>((Customer)_context.Entry(entity).CurrentValues.ToObject());

                // The entity key is logged as text, together with the UTC time of the call.
                ChangeTracking.TrackEntityChange(this, callerMethodName, typeof(Customer), entity.Id.ToString(), Thread.CurrentPrincipal.GetUserName(), System.DateTimeOffset.UtcNow, initialState, newState);
            }

            return result;
        }
    }
}
