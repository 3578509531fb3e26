using System;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.UnitsOfWork
{
    public interface IUnitOfWorkConfigurator
    {
        /// <summary>
        /// Name and id of the running unit of work; null when none runs.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Changes are saved once, when the returned object is disposed. Entity types given as
        /// exceptions are saved at once.
        /// </summary>
        IClearableDisposable BeginUnitOfWork(string name, params Type[] exceptions);

        IDisposable BeginReadOnlyUnitOfWork(string name);
    }

    /// <summary>
    /// What repositories ask the running unit of work.
    /// </summary>
    public interface IRepositoryDecorator
    {
        int? GetVersion<TEntity>(TEntity entity) where TEntity : class;

        bool SaveChanges<TEntity>() where TEntity : class;

        IQueryable<TEntity> Query<TEntity>() where TEntity : class;

        void RegisterPostSaveAction<TEntity>(Action action) where TEntity : class;
    }

    public interface IClearableDisposable : IDisposable
    {
        /// <summary>
        /// Drops the pending changes and post-save actions.
        /// </summary>
        void Clear();
    }
}
