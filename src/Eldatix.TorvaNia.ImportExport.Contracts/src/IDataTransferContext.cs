using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// A module's import/export context over its registered entity configurations.
    /// </summary>
    public interface IDataTransferContext
    {
        string ModuleName { get; }

        int TotalCount { get; }

        ModuleDataPackage PrepareImportDataPackage(DataTransferFilter filter);

        ModuleDataPackage PrepareDataPackage(DataTransferFilter filter);

        ModuleImportResult ConsumeData(ImportedEntity[] imported);

        ModuleImportResult PreviewData(ImportedEntity[] importedEntities);

        ContextMetadata GetMetadata();

        void WriteDataPackage(DataTransferFilter filter, Version forVersion, JsonWriter writer);

        void ReadDataPackage(JsonReader reader, Version forVersion);

        Dictionary<string, string[]> GetEntityConfigurationsPropertyNames(Version forVersion);
    }
}
