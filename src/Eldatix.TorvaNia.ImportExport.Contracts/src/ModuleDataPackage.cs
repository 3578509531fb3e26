namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// The data packages of one module's entities.
    /// </summary>
    public class ModuleDataPackage
    {
        public ModuleDataPackage(string moduleName, EntityDataPackage[] entities)
        {
            ModuleName = moduleName;
            Entities = entities;
        }

        public string ModuleName { get; }

        public EntityDataPackage[] Entities { get; }
    }
}
