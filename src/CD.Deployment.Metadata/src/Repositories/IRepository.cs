using System;
using System.Collections.Generic;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public interface IRepository<T>
    {
        int Revision { get; }

        void Clear();

        IEnumerable<T> GetAll();

        void Add(T entity);

        T Get(Func<T, bool> predicate);

        void Remove(Predicate<T> predicate);

        void Save();

        void Save(string jsonPath);
    }
}
