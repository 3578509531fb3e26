/*
 * Table storage row holding one module manifest as JSON, keyed like application manifests by
 * lower-cased id and padded version, with no published variant.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.AP.Store.Module.Metadata.TableStorage.Entities
{
	public class ModuleManifestTableEntity : TableEntity
	{
		public string ManifestData { get; set; }

		// ReSharper disable once MemberCanBePrivate.Global
		public ModuleManifestTableEntity()
		{
		}

		public ModuleManifestTableEntity(IPackageMetadata metadata)
		{
			// Case-insensitive by id, since the partition is the lower-cased id.
			PartitionKey = GetPartitionKey(metadata.Id);
			RowKey = GetRowKey(metadata.Version);
		}

		public ModuleManifestTableEntity(IPackageMetadata metadata, ModuleManifest manifest)
			: this(metadata)
		{
			// Serialized whole into ManifestData; GetManifest deserializes the same string.
			ManifestData = JsonConvert.SerializeObject(manifest);
		}

		public ModuleManifest GetManifest()
		{
			return JsonConvert.DeserializeObject<ModuleManifest>(ManifestData);
		}

		public static string GetPartitionKey(string id)
		{
			return id.ToLowerInvariant();
		}

		public static string GetRowKey(Version version)
		{
			return $"v__{version.ToRowKey()}";
		}
	}
}
