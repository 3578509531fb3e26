using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.Tracking
{
    /// <summary>
    /// DbRepository baseclass whose derived classes record a write by wrapping it in TrackChange.
    /// The states are copied with ChangeTracking's default copier, so names added to
    /// AlwaysSerializedFields apply to every change-tracking repository.
    /// </summary>
    public abstract class ChangeTrackingExplicitEntityDbRepository<TEntity> : EntityDbRepository<TEntity> where TEntity : EntityBase
    {
        protected ChangeTrackingExplicitEntityDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }

        protected static SimpleEntityContractResolver ChangeTrackingContractResolver => ChangeTracking.ChangeTrackingContractResolver;

        protected static ICollection<string> AlwaysSerializedFields => ChangeTrackingContractResolver.AlwaysSerializedFields;

        /// <summary>
        /// The original values are read before the action runs, because saving replaces them. The
        /// change is recorded only when the action returns true, under the calling method's name.
        /// </summary>
        protected bool TrackChange(TEntity item, System.Func<bool> dbActionMethod, bool createOriginalState = true, bool createNewState = true, [CallerMemberName] string callerMethodName = null)
        {
            ExpandoObject initialState = null;
            if (createOriginalState)
            {
                initialState = GetEntityInitialState(item);
            }

            var result = dbActionMethod.Invoke();

            if (result)
            {
                ExpandoObject newState = null;
                if (createNewState)
                {
                    newState = GetEntityCurrentState(item);
                }

                ChangeTracking.TrackEntityChange(this, callerMethodName, typeof(TEntity), item.Id, initialState, newState);
            }

            return result;
        }

        /// <summary>
        /// The state recorded before the write; repositories whose history holds more than the
        /// entity's own columns (such as related rows) override it.
        /// </summary>
        protected virtual ExpandoObject GetEntityInitialState(TEntity entity)
        {
            return ChangeTracking.ChangeTrackingDefaultObjectDeepCopier.Copy<ExpandoObject>(DbContext.Entry(entity).OriginalValues.ToObject());
        }

        /// <summary>
        /// The state recorded after the write.
        /// </summary>
        protected virtual ExpandoObject GetEntityCurrentState(TEntity entity)
        {
            return ChangeTracking.ChangeTrackingDefaultObjectDeepCopier.Copy<ExpandoObject>(DbContext.Entry(entity).CurrentValues.ToObject());
        }
    }
}
