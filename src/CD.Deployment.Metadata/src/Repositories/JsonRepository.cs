/*
 * Keeps a list of T in memory, loaded from a JSON state file or stream and written back as an
 * indented Revision/Data envelope. On load the raw JSON is parsed, passed through every migration
 * newer than the file's revision, then deserialized. Migrations are found by reflection: concrete
 * IJsonMigration classes tagged with JsonMigration for T, or for the nearest base type that has
 * any. The in-memory Revision is set to the highest migration revision, so a saved file skips
 * those migrations next time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public class JsonRepository<T> : IRepository<T>
    {
        private string _jsonPath;
        protected JsonRepositoryData<T> Repository;
        private List<IJsonMigration> _migrations;

        public JsonRepository(string jsonPath)
        {
            // A missing file is not an error: the repository starts empty but keeps the path, so
            // Save() creates the file there.
            if (File.Exists(jsonPath))
                using (var stream = File.OpenRead(jsonPath))
                    Initialize(stream, jsonPath);
            else
                Initialize(null, jsonPath);
        }

        internal JsonRepository(Stream jsonStream)
        {
            // No path is kept, so the parameterless Save() throws ArgumentNullException; use
            // Save(string) instead.
            Initialize(jsonStream, null);
        }

        private void Initialize(Stream stream, string filePath)
        {
            _jsonPath = filePath;
            // Migrations must be loaded before Load, which applies them and reads Revision.
            _migrations = LoadMigrations();
            Repository = Load(stream);
        }

        private JsonRepositoryData<T> Load(Stream stream)
        {
            var repository = default(JsonRepositoryData<T>);

            if (stream != null)
                repository = LoadEntities(stream);

            if (repository == null)
                repository = new JsonRepositoryData<T>();

            // Stamped even on files that had no Revision, so once saved they count as fully
            // migrated; if never saved, the migrations run again on the next load.
            repository.Revision = Revision;

            return repository;
        }

        public int Revision
        {
            get
            {
                if (!_migrations.Any())
                    return 0;

                return _migrations.Max(x => x.Revision);
            }
        }

        public void Clear()
        {
            Repository.Data.Clear();
        }

        public IEnumerable<T> GetAll()
        {
            return Repository.Data;
        }

        public void Add(T entity)
        {
            // Remove before Add replaces an entity that is Equal to the new one and moves it to
            // the end, so entities added this way are never duplicated by Equals.
            Repository.Data.Remove(entity);
            Repository.Data.Add(entity);
        }

        public T Get(Func<T, bool> predicate)
        {
            return Repository.Data.FirstOrDefault(predicate);
        }

        public void Remove(Predicate<T> predicate)
        {
            Repository.Data.RemoveAll(predicate);
        }

        public JContainer Migrate(JContainer jContainer)
        {
            // Accepts either file shape: an object is returned as it is, and a bare array is
            // wrapped as {"Data": [...]}.
            if (jContainer is JObject jObject)
                return jObject;

            if (jContainer is JArray jArray)
                return new JObject { [JsonRepositoryData.KeyData] = jArray };

            throw new JsonSerializationException("Unexpected .state file format!");
        }

        public void Save()
        {
            Save(_jsonPath);
        }

        public void Save(string jsonPath)
        {
            if (jsonPath == null)
                throw new ArgumentNullException(nameof(jsonPath));

            var path = Path.GetDirectoryName(jsonPath);

            // Creates the missing parent folder, then replaces the whole file.
            if (path != null && !Directory.Exists(path))
                Directory.CreateDirectory(path);

            File.WriteAllText(jsonPath, SerializeAsString());
        }

        internal string SerializeAsString()
        {
            return JsonConvert.SerializeObject(Repository, Formatting.Indented);
        }

        private JsonRepositoryData<T> LoadEntities(Stream jsonStream)
        {
            if (jsonStream != null)
                using (var streamReader = new StreamReader(jsonStream))
                using (var reader = new JsonTextReader(streamReader))
                {
                    var jContainer = Migrate(reader);
                    var data = jContainer.ToString(Formatting.Indented);
                    var repository = JsonConvert.DeserializeObject<JsonRepositoryData<T>>(data);
                    return repository;
                }

            return new JsonRepositoryData<T>();
        }

        private JContainer Migrate(JsonTextReader jsonTextReader)
        {
            var jContainer = (JContainer)JToken.Load(jsonTextReader);
            var revision = GetRevision(jContainer);
            // Without a Revision (a bare array, or an object lacking the key) every migration
            // runs; otherwise only newer ones run, in ascending order. Example: a file at Revision
            // 2 with migrations 1 to 4 gets 3 and then 4.
            var migrationsNeeded = revision == null ? _migrations : _migrations.Where(i => i.Revision > revision.Value);

            foreach (var migration in migrationsNeeded)
            {
                jContainer = migration.Migrate(jContainer);
            }

            return jContainer;
        }

        private int? GetRevision(JContainer jContainer)
        {
            var revision = default(int?);

            if (jContainer is JObject jObject)
            {
                try
                {
                    // A Revision that cannot be read as an int becomes a
                    // JsonSerializationException; a missing key gives null.
                    revision = jObject[JsonRepositoryData.KeyRevision]?.Value<int>();
                }
                catch (Exception exception)
                {
                    throw new JsonSerializationException("Unexpected .state file format!", exception);
                }
            }

            return revision;
        }

        private List<IJsonMigration> LoadMigrations()
        {
            var repositoryElementType = typeof(T);

            // Each migration is created through its parameterless constructor and sorted by
            // Revision, and the loop in Migrate relies on that order.
            return GetMigrationTypes(repositoryElementType)
                .Select(x => (IJsonMigration)Activator.CreateInstance(x))
                .OrderBy(x => x.Revision)
                .ToList();
        }

        private static IEnumerable<Type> GetMigrationTypes(Type repositoryElementType)
        {
            var types = GetAssemblies().SelectMany(a => a.GetTypes().Where(IsMigrationType)).Select(x => new { MigrationType = x, RrepositoryElementType = GetRepositoryElementType(x) });

            //Collect migrations for all type inheritance hierarchy. 
            //Terminate it if any suitable migrations found for type in inheritance hierarchy.
            while (repositoryElementType != typeof(object))
            {
                // The query over types is lazy, so each step up the hierarchy scans the assemblies
                // again. The first type with any migrations wins and base-type migrations are not
                // merged in: if only T's base class has migrations, those run.
                var migrationTypes = types.Where(x => x.RrepositoryElementType == repositoryElementType).Select(x => x.MigrationType).ToList();

                if (migrationTypes.Any())
                    return migrationTypes;

                repositoryElementType = repositoryElementType.BaseType;
            }

            return Type.EmptyTypes;
        }

        /// <summary>
        /// Only assemblies already loaded into the AppDomain qualify, and only the entry assembly,
        /// this library, or those the entry assembly references directly. Referenced assemblies
        /// that are not yet loaded are skipped.
        /// </summary>
        private static IEnumerable<Assembly> GetAssemblies()
        {
            // GetEntryAssembly can be null, for example when the process was started from
            // unmanaged code.
            var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var assemblyNames = entryAssembly.GetReferencedAssemblies().Select(x => x.FullName).ToList();
            assemblyNames.Add(entryAssembly.FullName);
            assemblyNames.Add(Assembly.GetExecutingAssembly().FullName);

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assemblyNames.Contains(assembly.FullName))
                    yield return assembly;
            }
        }

        private static bool IsMigrationType(Type type)
        {
            // Abstract classes and open generic types are excluded because
            // Activator.CreateInstance cannot build them.
            return type.IsClass &&
                   !type.IsAbstract &&
                   !type.IsGenericTypeDefinition &&
                   typeof(IJsonMigration).IsAssignableFrom(type);
        }

        private static Type GetRepositoryElementType(Type migrationType)
        {
            var attribute = migrationType.GetCustomAttribute(typeof(JsonMigrationAttribute)) as JsonMigrationAttribute;

            // Null when the attribute is absent, which matches no element type in the hierarchy
            // walk.
            return attribute?.RepositoryElementType;
        }
    }
}
