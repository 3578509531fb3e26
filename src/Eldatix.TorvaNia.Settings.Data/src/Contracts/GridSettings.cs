using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    /// <summary>
    /// A user's saved layout of one grid.
    /// </summary>
    public class GridSettings : Entity
    {
        public string Name { get; set; }

        public string GridName { get; set; }

        public string LayoutData { get; set; }
    }
}
