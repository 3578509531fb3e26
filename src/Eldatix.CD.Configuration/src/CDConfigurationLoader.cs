/*
 * Reads configuration files into environment and module info objects, recording problems in one
 * shared context instead of throwing. LoadEnvironmentInfo reads Environment.json and gets include
 * patterns from IncludedModules*.json files, which IncludedModulesLoader expands. It joins these
 * with the folder-found modules, drops duplicate paths, loads each module through LoadModuleInfo
 * and then checks startup groups. The Try helpers turn a missing file into a warning or error
 * according to MandatoryLevel, and a parse failure into an error, then return an empty or null
 * value so loading continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Eldatix.CD.IO;

namespace Eldatix.CD.Configuration
{
    internal sealed class CDConfigurationLoader
    {
        /// <summary>
        /// The environment load and every module load it triggers share this context, so one result
        /// reports all of their messages.
        /// </summary>
        private readonly CDConfigurationContext _context;
        private readonly JsonSerializer _serializer;

        public CDConfigurationLoader()
        {
            _context = new CDConfigurationContext();
            _serializer = new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        }

        public CDConfigurationResult<CDEnvironmentInfo> LoadEnvironmentInfo(CDEnvironmentSkeleton skeleton)
        {
            var environmentInfo = new CDEnvironmentInfo(skeleton.Location);
            // A missing Environment.json is an error, but loading still goes on with the
            // CDEnvironmentInfo defaults.
            TryPopulate(skeleton.EnvironmentFile, environmentInfo, MandatoryLevel.Required);
            environmentInfo.HostLogsPath = MakeAbsolute(skeleton.Location, environmentInfo.HostLogsPath);
            environmentInfo.ModulesLogsPath = MakeAbsolute(skeleton.Location, environmentInfo.ModulesLogsPath);
            
            // This query is lazy. Each IncludedModules file is read at Optional level, and a file
            // that fails to parse adds an error and contributes an empty Includes list.
            var includedModulePatterns = skeleton.IncludedModulesFiles
                .Select(file => new { file, im = TryDeserialize<CDEnvironmentIncludedModules>(file) })
                .SelectMany(d => d.im.Includes, (d, path) => path);

            // Load is an iterator, so nothing is read here. The ToArray inside RemoveDuplicates
            // enumerates it, which records include errors before any module is loaded.
            var includedResult = new IncludedModulesLoader(_context).Load(skeleton, includedModulePatterns);
            var allModules = skeleton.Modules.Concat(includedResult);

            // Modules load in order against the shared context, and each result's Success covers
            // every error recorded so far. Once any error exists, that module and every later one
            // are left out of Modules.
            environmentInfo.Modules.AddRange(
                RemoveDuplicates(allModules)
                    .Select(ms => new { ms, mi = LoadModuleInfo(ms, development: false) })
                    .Where(d => d.mi.Success)
                    .Select(d => d.mi.Data)
            );

            // Runs after Modules is filled, because the names are checked against the modules that
            // actually loaded.
            CheckStartupGroups(environmentInfo);
            // Data is set only if the context holds no errors. Otherwise the caller gets the
            // messages and a null environment.
            return _context.ToResult(environmentInfo);
        }

        private void CheckStartupGroups(CDEnvironmentInfo environmentInfo)
        {
            // Names from all groups are flattened and lowercased, so both checks ignore case. For
            // example, groups [["A","b"],["a"]] yield a, b, a, and a is reported as duplicated.
            var startupGroupModules = environmentInfo.StartupGroups.SelectMany(m => m).Select(n => n.ToLowerInvariant()).ToArray();
            
            var duplicateGroupModules = startupGroupModules
                .GroupBy(n => n)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToArray();
            if (duplicateGroupModules.Any())
            {
                _context.Errors.Add($"Module(s) {string.Join(", ", duplicateGroupModules)} present in more than one startup groups");
            }

            string[] nonIncludedModules = startupGroupModules
                .Where(gm => !environmentInfo.Modules.Any(m => m.Name.Equals(gm, StringComparison.OrdinalIgnoreCase)))
                .ToArray();
            if (nonIncludedModules.Any())
            {
                _context.Errors.Add($"Could not find module(s) {string.Join(", ", nonIncludedModules)} referenced in a startup group");
            }
        }

        public CDConfigurationResult<CDModuleInfo> LoadModuleInfo(CDModuleSkeleton skeleton, bool development)
        {
            // A missing Settings.json only warns and yields an empty JObject, so settings is never
            // null below.
            var settings = TryLoadJObject(skeleton.SettingsFile, MandatoryLevel.Warning);
            var moduleInfo = new CDModuleInfo(skeleton.Location)
            {
                ManifestContent = TryLoadXElement(skeleton.ManifestFile, MandatoryLevel.Warning) ?? new XElement("ModuleManifest"),
                Settings = settings,
            };

            if (development)
            {
                var developmentSettings = TryLoadJObject(skeleton.DevelopmentFile, MandatoryLevel.Warning);
                // The merge goes into the same JObject that Settings holds. Arrays are unioned and
                // explicit nulls overwrite, so {"a":[1],"b":2} merged with {"a":[2],"b":null}
                // gives {"a":[1,2],"b":null}.
                settings.Merge(developmentSettings, new JsonMergeSettings
                {
                    MergeArrayHandling = MergeArrayHandling.Union,
                    MergeNullValueHandling = MergeNullValueHandling.Merge,
                });
            }

            // Read after the development merge, so eventSources from Development.json are included
            // too. The key is then removed, leaving the names only in EventSources.
            var inlineEventSources = settings.Value<JArray>("eventSources");
            if (inlineEventSources != null)
            {
                foreach (var es in inlineEventSources)
                {
                    moduleInfo.EventSources.Add(es.Value<string>());
                }
                settings.Remove("eventSources");
            }

            // Names from EventSources.json join the inline ones, and the ordinal set drops exact
            // repeats.
            var eventSources = TryDeserialize<CDModuleEventSources>(skeleton.EventSourcesFile, MandatoryLevel.Warning);
            if (eventSources != null)
            {
                foreach (var es in eventSources.EventSources)
                {
                    moduleInfo.EventSources.Add(es);
                }
            }

            return _context.ToResult(moduleInfo);
        }

        private IEnumerable<CDModuleSkeleton> RemoveDuplicates(IEnumerable<CDModuleSkeleton> modules)
        {
            // Grouping by full path, ignoring case, keeps the first skeleton in encounter order,
            // so folder modules come before included ones. The same directory found twice gives a
            // "(2x)" warning and is loaded once.
            var groups = modules.GroupBy(m => m.Location.FullName, StringComparer.OrdinalIgnoreCase).ToArray();
            var duplicates = groups
                .Where(g => g.Count() > 1)
                .Select(x => $"Ignoring multiple inclusion ({x.Count()}x) of module {x.Key}");
            _context.Warnings.AddRange(duplicates);

            return groups.Select(g => g.First());
        }

        private JObject TryLoadJObject(FileInfo file, MandatoryLevel mandatoryLevel = MandatoryLevel.Optional)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            // Returns an empty object instead of null, so callers can merge and read values
            // without checks.
            if (!EnsureFileExists(file, mandatoryLevel))
                return new JObject();
            try
            {
                using (var sr = file.OpenText())
                using (var reader = new JsonTextReader(sr))
                {
                    return JObject.Load(reader);
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is an error at every MandatoryLevel, and the message
                // carries the full exception text.
                _context.Errors.Add($"Error loading '{file.FullName}': {ex}");
                return new JObject();
            }
        }

        private XElement TryLoadXElement(FileInfo file, MandatoryLevel mandatoryLevel = MandatoryLevel.Optional)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            if (!EnsureFileExists(file, mandatoryLevel))
                return null;
            try
            {
                using (var sr = file.OpenText())
                {
                    return XElement.Load(sr);
                }
            }
            catch (Exception ex)
            {
                _context.Errors.Add($"Error loading '{file.FullName}': {ex}");
                return null;
            }
        }

        private T TryDeserialize<T>(FileInfo file, MandatoryLevel mandatoryLevel = MandatoryLevel.Optional) where T : new()
        {
            var result = new T();
            TryPopulate(file, result, mandatoryLevel);
            return result;
        }

        private void TryPopulate<T>(FileInfo file, T target, MandatoryLevel mandatoryLevel = MandatoryLevel.Optional)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            if (!EnsureFileExists(file, mandatoryLevel))
                return;
            try
            {
                using (var sr = file.OpenText())
                {
                    // Populate fills the existing object, so any property the file omits keeps its
                    // current value.
                    _serializer.Populate(sr, target);
                }
            }
            catch (Exception ex)
            {
                _context.Errors.Add($"Error deserializing '{file.FullName}': {ex}");
            }
        }

        private bool EnsureFileExists(FileInfo file, MandatoryLevel mandatoryLevel)
        {
            // At Optional level a missing file is skipped silently. Every level still returns
            // false.
            if (!file.Exists)
            {
                var msg = $"File not found: '{file.FullName}'";
                if (mandatoryLevel == MandatoryLevel.Warning)
                {
                    _context.Warnings.Add(msg);
                }
                else if (mandatoryLevel == MandatoryLevel.Required)
                {
                    _context.Errors.Add(msg);
                }
                return false;
            }
            return true;
        }

        private static string MakeAbsolute(DirectoryInfo root, string path)
        {
            return (root.GetDirectory(path).FullName);
        }
    }
}
