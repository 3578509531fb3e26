/*
 * Presents a JsonRepository as one settings object: the first stored element, or a new T added to
 * the list when there is none. Instance is the same object held in the list, so changes made to it
 * are written by Save.
 */
using System;
using System.IO;
using System.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public class JsonRepositorySingle<T> : IRepositorySingle<T> where T : class, new()
    {
        private readonly JsonRepository<T> _repository;

        public JsonRepositorySingle(string jsonPath) : this(() => new JsonRepository<T>(jsonPath))
        { }

        internal JsonRepositorySingle(Stream jsonStream) : this(() => new JsonRepository<T>(jsonStream))
        { }

        /// <summary>
        /// Both public constructors share this body, differing only in how the inner repository is
        /// opened.
        /// </summary>
        private JsonRepositorySingle(Func<JsonRepository<T>> createRepositoryFunc)
        {
            _repository = createRepositoryFunc.Invoke();

            var instance = _repository.GetAll().FirstOrDefault();

            // The new default instance exists only in memory until Save is called; any elements
            // after the first stay in the file but are not exposed.
            if (instance == null)
            {
                instance = new T();
                _repository.Add(instance);
            }

            Instance = instance;
        }

        public T Instance { get; }

        public int Revision => _repository.Revision;

        public void Save()
        {
            _repository.Save();
        }

        public void Save(string jsonPath)
        {
            _repository.Save(jsonPath);
        }

        internal string SerializeAsString()
        {
            return _repository.SerializeAsString();
        }
    }
}
