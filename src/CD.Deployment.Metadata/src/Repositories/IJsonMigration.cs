using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public interface IJsonMigration
    {
        int Revision { get; }

        JContainer Migrate(JContainer jContainer);
    }
}
