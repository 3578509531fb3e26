namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public interface IRepositorySingle<T> where T : class, new()
    {
        T Instance { get; }

        int Revision { get; }

        void Save();

        void Save(string jsonPath);
    }
}
