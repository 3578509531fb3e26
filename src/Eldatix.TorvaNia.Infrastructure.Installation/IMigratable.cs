namespace Eldatix.TorvaNia.Infrastructure.EntityFramework.Contracts
{
    /// <summary>
    /// A module's database: brought to the latest migration, or left alone.
    /// </summary>
    public interface IMigratable
    {
        void Migrate();

        void DisableMigration();
    }
}
