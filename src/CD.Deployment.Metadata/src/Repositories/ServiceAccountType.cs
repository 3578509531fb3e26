namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public enum ServiceAccountType
    {
        Local,
        Service
    }
}
