/*
 * Reads manifest XML into Manifest objects through the XmlDeserializer base. The element-name
 * mappings are registered once, in the private constructor of a single shared instance. Type
 * mappings register a factory per element name. Member mappings say how a child element's value is
 * stored on its parent. FromDirectory finds the manifest file under PackageRoot and loads it
 * through FromFile, which records the file's folder. It then fills settings values into each entry
 * point's arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Eldatix.CD.Core.Serialization;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public class ManifestFactory : XmlDeserializer
    {
        /// <summary>
        /// This one instance serves every static method. The static constructor creates it, so all
        /// mappings exist before the first deserialization.
        /// </summary>
        private static readonly ManifestFactory _instance;

        static ManifestFactory()
        {
            _instance = new ManifestFactory();
        }

        private ManifestFactory()
        {
            // Both "ApplicationManifest" and "Application" produce a manifest of type Application.
            AddTypeMapping("ModuleManifest", () => new Manifest(ManifestType.Module));
            AddTypeMapping("PrismModuleManifest", () => new Manifest(ManifestType.PrismModule));
            AddTypeMapping("ApplicationManifest", () => new Manifest(ManifestType.Application));
            AddTypeMapping("Application", () => new Manifest(ManifestType.Application));
            AddTypeMapping("PrerequisiteManifest", () => new Manifest(ManifestType.Prerequisite));
            AddTypeMapping("ExecutableManifest", () => new Manifest(ManifestType.Executable));

            // Each entry-point element name is registered twice: here as a Manifest member that
            // appends to EntryPoints, which also sets the entry point's Manifest, and again below
            // as a type that creates an EntryPoint with the matching ScriptType. A new entry-point
            // kind needs both registrations. The IEntryPoint cast fails if the created value is
            // not an entry point.
            AddMemberMappingForElement<Manifest>("BackupEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("CleanupEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("DataRepairEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("InstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("IsInstalledEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PostInstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PostRestoreEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PreRestoreEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("RepairEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("SetupEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("UninstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("ValidateEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("ReinstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("DeploymentEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PrereqDetectionEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PrereqInstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PrereqRepairEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PrereqUninstallEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("PrereqValidationEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            AddMemberMappingForElement<Manifest>("UpgradeEntryPoint", (obj, value) => obj.EntryPoints.Add((IEntryPoint)value));
            // Each Alias element adds its text, cast to string, to PackageAliases.
            AddMemberMappingForElement<Manifest>("Alias", (obj, value) => obj.PackageAliases.Add((string)value));

            // The ScriptType passed here becomes the Type that ModuleScriptExecutor filters on.
            AddTypeMapping("BackupEntryPoint", () => new EntryPoint(ScriptType.Backup));
            AddTypeMapping("CleanupEntryPoint", () => new EntryPoint(ScriptType.Cleanup));
            AddTypeMapping("DataRepairEntryPoint", () => new EntryPoint(ScriptType.DataRepair));
            AddTypeMapping("InstallEntryPoint", () => new EntryPoint(ScriptType.Install));
            AddTypeMapping("IsInstalledEntryPoint", () => new EntryPoint(ScriptType.IsInstalled));
            AddTypeMapping("PostInstallEntryPoint", () => new EntryPoint(ScriptType.PostInstall));
            AddTypeMapping("PostRestoreEntryPoint", () => new EntryPoint(ScriptType.PostRestore));
            AddTypeMapping("PreRestoreEntryPoint", () => new EntryPoint(ScriptType.PreRestore));
            AddTypeMapping("ReinstallEntryPoint", () => new EntryPoint(ScriptType.Reinstall));
            AddTypeMapping("RepairEntryPoint", () => new EntryPoint(ScriptType.Repair));
            AddTypeMapping("SetupEntryPoint", () => new EntryPoint(ScriptType.Setup));
            AddTypeMapping("UninstallEntryPoint", () => new EntryPoint(ScriptType.Uninstall));
            AddTypeMapping("ValidateEntryPoint", () => new EntryPoint(ScriptType.Validate));
            AddTypeMapping("DeploymentEntryPoint", () => new EntryPoint(ScriptType.Deployment));
            AddTypeMapping("PrereqDetectionEntryPoint", () => new EntryPoint(ScriptType.PrereqDetection));
            AddTypeMapping("PrereqInstallEntryPoint", () => new EntryPoint(ScriptType.PrereqInstall));
            AddTypeMapping("PrereqRepairEntryPoint", () => new EntryPoint(ScriptType.PrereqRepair));
            AddTypeMapping("PrereqUninstallEntryPoint", () => new EntryPoint(ScriptType.PrereqUninstall));
            AddTypeMapping("PrereqValidationEntryPoint", () => new EntryPoint(ScriptType.PrereqValidation));
            AddTypeMapping("UpgradeEntryPoint", () => new EntryPoint(ScriptType.Upgrade));

            // Parsed as an XML dateTime in local time. ModuleScriptExecutor sorts entry points by
            // this value. Malformed text makes XmlConvert throw a FormatException.
            AddMemberMappingForElement<EntryPoint>("ExecutionOrder", (obj, value) => obj.ExecutionOrder = XmlConvert.ToDateTime((string)value, XmlDateTimeSerializationMode.Local));
            // Assigning through the ExeHost property also sets the host's EntryPoint back to this
            // entry point.
            AddMemberMappingForElement<EntryPoint>("ExeHost", (obj, value) => obj.ExeHost = (IExecutionHost)value);

            AddTypeMapping("ExeHost", () => new ExecutionHost());

            AddMemberMappingForElement<ExecutionHost>("Program", (obj, value) => obj.Program = (string)value);
            // The element text is split by ArgumentParser. Each argument is added to the host's
            // collection, which sets its ExecutionHost. A null text adds nothing, because Parse
            // returns an empty array.
            AddMemberMappingForElement<ExecutionHost>("Arguments", (obj, value) =>
                {
                    foreach (var a in Argument.Parse((string)value))
                    {
                        obj.Arguments.Add(a);
                    }
                }
            );
        }

        /// <summary>
        /// Takes a module folder. Returns null if the folder has no PackageRoot subfolder or
        /// PackageRoot has no file ending in "manifest.xml". If several files match, it takes
        /// whichever one GetFiles lists first. Substitution uses the module folder itself, so
        /// settings are read from PackageRoot\Config\Settings.json below it.
        /// </summary>
        public static IManifest FromDirectory(string path)
        {
            var diPackageRoot = Path.Combine(path, "PackageRoot");

            if (!Directory.Exists(diPackageRoot))
            {
                return null;
            }

            var manifestFile = Directory.GetFiles(diPackageRoot, "*manifest.xml").FirstOrDefault();

            if (manifestFile == null) return null;

            var manifest = FromFile(manifestFile);
            var valueResolver = new ParameterValueEvaluator();

            if (manifest != null)
            {
                foreach (var ep in manifest.EntryPoints)
                {
                    if (ep.ExeHost != null)
                    {
                        // Arguments are rewritten in place, and arguments left without a value are
                        // removed from the host's list.
                        valueResolver.Replace(path, ep.ExeHost.Arguments);
                    }
                }
            }

            return manifest;
        }

        /// <summary>
        /// Unlike FromDirectory, this leaves Directory unset and performs no settings substitution,
        /// so ModuleScriptExecutor cannot use the result to locate scripts.
        /// </summary>
        public static IManifest FromStream(Stream stream)
        {
            return _instance.Deserialize<Manifest>(stream);
        }

        private static IManifest FromFile(string path)
        {
            using (var fs = File.OpenRead(path))
            {
                // Directory is set to the manifest file's folder, which is PackageRoot when the
                // call comes from FromDirectory. The using block disposes the file stream when the
                // method returns.
                var m = _instance.Deserialize<Manifest>(fs);
                if (m != null)
                {
                    m.Directory = Path.GetDirectoryName(path);
                }

                return m;
            }
        }
    }
}
