using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Newtonsoft.Json;

namespace Stock.Tests
{
    /// <summary>
    /// Rows of an import/export test: written to a file and read back as the import reads them, handed to a service's
    /// SetupInstance as imported rows with the given columns, and the key of the critical validation message.
    /// </summary>
    internal static class ImportExportRows
    {
        public static T[] ThroughFile<T>(IEnumerable<T> rows)
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(rows.ToArray()));
                return JsonConvert.DeserializeObject<T[]>(File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        public static ImportedInstance Imported(object row, IEntityConfiguration configuration, params string[] columns) => new ImportedInstance
        {
            Instance = row,
            Configuration = configuration,
            Metadata = columns.ToDictionary(x => x, x => (IValueWithMeta)new ValueWithMeta()),
        };

        public static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;
    }
}
