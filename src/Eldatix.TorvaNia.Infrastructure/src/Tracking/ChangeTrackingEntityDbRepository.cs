using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.Tracking
{
    /// <summary>
    /// DbRepository baseclass to be derived from when each entity write access will be recorded.
    /// Entities that are saved to the database through this repository are tracked on an entity level.<br/>
    /// Use with caution as tracking means the policy of removing all information save original data
    /// is broken. Method calls Add, Update, Delete and Undelete are logged with the contents
    /// of the entity.
    /// </summary>
    public abstract class ChangeTrackingEntityDbRepository<TEntity> : ChangeTrackingExplicitEntityDbRepository<TEntity> where TEntity : EntityBase
    {
        protected ChangeTrackingEntityDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }

        public override void Add(TEntity item)
        {
            // There is no prior state to capture on an add, so only the new state is recorded. The
            // lambda returns true because the base Add returns nothing.
            TrackChange(item, () =>
            {
                base.Add(item);
                return true;
            }, createOriginalState: false, createNewState: true);
        }

        public override bool Update(TEntity item, string id)
        {
            // Update and Delete use TrackChange's default choice of which states to capture.
            return TrackChange(item, () => base.Update(item, id));
        }

        public override bool Delete(TEntity item)
        {
            return TrackChange(item, () => base.Delete(item));
        }

        public override bool Undelete(TEntity entity)
        {
            // Like Add, only the state after undeleting is recorded.
            return TrackChange(entity, () => base.Undelete(entity), createOriginalState: false, createNewState: true);
        }
    }
}
