/*
 * Base repository that stamps audit fields, customer id and version on EntityBase entities and
 * saves each change immediately. Update, Delete and Undelete mark the entity Modified, record the
 * expected version as its original Version and then increment it, so the save sees the version
 * from before the increment as the original. Delete is a soft delete that sets IsDeleted. Saving
 * goes through RepositoryDecorator when one is set, otherwise through
 * SaveChangesWithWrappedExceptions. Ids come from a SQL Server sequence named after the entity's
 * namespace and type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure
{
    public abstract class EntityDbRepositoryBase<TEntity> : ReadOnlyDbRepository<TEntity>, ICustomerRepository<TEntity>, IEntityRepository<TEntity>, ICustomerDeletable
     where TEntity : EntityBase
    {
        protected const string System = "system";
        protected const int InitialVersion = 1;
        protected EntityDbRepositoryBase(System.Data.Entity.DbContext dbContext)
            : base(dbContext)
        {
        }

        #region Add

        public virtual void Add(TEntity item)
        {
            // UpdateInternalIds runs before OnAdd, and Version and CustomerId are set afterwards,
            // so an OnAdd override cannot change them.
            UpdateInternalIds(item);
            OnAdd(item);

            item.Version = InitialVersion;
            // CustomerId always comes from the current principal, replacing any value the caller
            // set.
            item.CustomerId = Thread.CurrentPrincipal.GetCustomerId();

            DbContext.Set<TEntity>().Add(item);

            SaveChanges();
        }

        protected virtual void OnAdd(TEntity item)
        {
            item.CreatedOn = item.LastModified = DateTimeOffset.UtcNow;
            item.CreatedBy = item.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
        }

        #endregion

        #region Update

        public virtual bool Update(TEntity item, string id)
        {
            UpdateInternalIds(item);
            OnUpdate(item);
            item.CustomerId = Thread.CurrentPrincipal.GetCustomerId();
            // The decorator's version, when it returns one, takes precedence over the entity's.
            // With Version 3, the original value is 3 and the saved value is 4.
            DbContext.Entry(item).OriginalValues["Version"] = RepositoryDecorator?.GetVersion(item) ?? item.Version;
            DbContext.Entry(item).State = EntityState.Modified;
            item.Version = item.Version + 1;
            return SaveChanges();
        }

        protected virtual void OnUpdate(TEntity item)
        {
            item.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            item.LastModified = DateTimeOffset.UtcNow;
        }

        #endregion

        #region Delete

        public virtual bool Delete(string id)
        {
            var entity = Get(id);
            return Delete(entity);
        }

        public virtual bool Delete(TEntity item)
        {
            // The row is kept and updated with IsDeleted set to true, in the same way as an
            // Update.
            item.IsDeleted = true;
            OnDelete(item);
            item.CustomerId = Thread.CurrentPrincipal.GetCustomerId();
            DbContext.Entry(item).OriginalValues["Version"] = RepositoryDecorator?.GetVersion(item) ?? item.Version;
            DbContext.Entry(item).State = EntityState.Modified;
            item.Version = item.Version + 1;
            return SaveChanges();
        }

        public virtual void OnDelete(TEntity item)
        {
            item.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            item.LastModified = DateTimeOffset.UtcNow;
        }

        public virtual int DeleteAll(string[] idsExcludeFilter = null)
        {
            return EntityFramework.DbContextExtensions.DeleteAll<TEntity>(DbContext, idsExcludeFilter);
        }

        #endregion

        #region Undelete

        public virtual bool Undelete(TEntity entity)
        {
            entity.IsDeleted = false;
            OnUndelete(entity);
            entity.CustomerId = Thread.CurrentPrincipal.GetCustomerId();
            DbContext.Entry(entity).State = EntityState.Modified;
            // Same version handling as Update: the original Version is the expected one, and the
            // saved one is one higher.
            DbContext.Entry(entity).OriginalValues["Version"] = RepositoryDecorator?.GetVersion(entity) ?? entity.Version;
            entity.Version = entity.Version + 1;
            return SaveChanges();
        }

        protected void OnUndelete(TEntity entity)
        {
            entity.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            entity.LastModified = DateTimeOffset.UtcNow;
        }
        #endregion

        #region Id Generation
        /// <summary>
        /// Gets the id for item.
        /// Sequence name should be schema name + table name + "Sequence" 
        /// </summary>
        /// <returns>System.String.</returns>
        public virtual string GetId()
        {
            string id;
            do
            {
                var table = typeof(TEntity).Name;
                string schema = typeof(TEntity).Namespace.Split('.').Last();
                // For type Invoice in namespace A.B.Billing, this runs SELECT NEXT VALUE FOR
                // Billing.InvoiceSequence; and a value of 42 gives id Billing.Invoice42. Reading
                // Result blocks the caller.
                int nextSequence = DbContext.Database.SqlQuery<Int32>("SELECT NEXT VALUE FOR " + schema + "." + table + "Sequence;").SingleAsync().Result;
                id = $"{schema}.{table}{nextSequence}";
            } while (Get().Select(x => x.Id).SingleOrDefault(x => x == id) != null);
            return id;
        }

        public virtual IReadOnlyCollection<string> GetIds(int count)
        {
            string table = typeof(TEntity).Name;
            string schema = typeof(TEntity).Namespace.Split('.').Last();
            string sequenceName = schema + "." + table + "Sequence";
            SqlParameter pSequence = new SqlParameter("@sequence_name", SqlDbType.VarChar);
            SqlParameter pCountIds = new SqlParameter("@range_size", SqlDbType.Int);
            SqlParameter pFirstId = new SqlParameter("@range_first_value", SqlDbType.Variant);
            SqlParameter pLastId = new SqlParameter("@range_last_value", SqlDbType.Variant);

            pSequence.Value = sequenceName;
            pCountIds.Value = count;
            pFirstId.Direction = ParameterDirection.Output;
            pLastId.Direction = ParameterDirection.Output;
            DbContext.Database.ExecuteSqlCommand("exec sys.sp_sequence_get_range @sequence_name, @range_size, @range_first_value OUTPUT, @range_last_value OUTPUT", pSequence, pCountIds, pFirstId, pLastId);
            // The sequence must be of type int for these unboxing casts. A range of 100 to 104
            // gives five ids, Billing.Invoice100 to Billing.Invoice104.
            var result = Enumerable.Range((int)pFirstId.Value, (int)pLastId.Value - (int)pFirstId.Value + 1).Select(x => $"{schema}.{table}{x}").ToArray();
            return result;
        }
        #endregion

        protected bool SaveChanges()
        {
            // With a decorator, its result is returned as is; otherwise the result is true only
            // when at least one row was written.
            return RepositoryDecorator?.SaveChanges<TEntity>() ?? DbContext.SaveChangesWithWrappedExceptions() > 0;
        }

        /// <summary>
        /// Hook called first by Add and Update; it does nothing by default.
        /// </summary>
        protected virtual void UpdateInternalIds(TEntity item)
        {
        }
    }
}
