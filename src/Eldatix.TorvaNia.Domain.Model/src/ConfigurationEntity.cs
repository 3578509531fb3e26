namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// A named configuration entry.
    /// </summary>
    public abstract class ConfigurationEntity
    {
        public string Name { get; set; }
    }
}
