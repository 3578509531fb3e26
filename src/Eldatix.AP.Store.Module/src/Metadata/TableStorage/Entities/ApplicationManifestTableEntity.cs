/*
 * Table storage row holding one application manifest as JSON. It is keyed by the lower-cased
 * package id as partition and a zero-padded version as row. A published variant of the row key is
 * also exposed.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.AP.Store.Module.Metadata.TableStorage.Entities
{
	public class ApplicationManifestTableEntity : TableEntity
	{
		public string ManifestData { get; set; }

		// ReSharper disable once MemberCanBePrivate.Global
		public ApplicationManifestTableEntity()
		{
		}

		public ApplicationManifestTableEntity(IPackageMetadata metadata)
		{
			// Lower-casing makes ids that differ only in case share one partition.
			PartitionKey = GetPartitionKey(metadata.Id);
			RowKey = GetRowKey(metadata.Version);
		}

		public ApplicationManifestTableEntity(IPackageMetadata metadata, ApplicationManifest manifest)
			: this(metadata)
		{
			// The whole manifest is kept as a single JSON string column, and GetManifest reverses
			// this.
			ManifestData = JsonConvert.SerializeObject(manifest);
		}

		public ApplicationManifest GetManifest()
		{
			return JsonConvert.DeserializeObject<ApplicationManifest>(ManifestData);
		}

		public static string GetPartitionKey(string id)
		{
			return id.ToLowerInvariant();
		}

		public static string GetRowKey(Version version)
		{
			return $"v__{version.ToRowKey()}";
		}

		public static string GetPublishedRowKey(Version version)
		{
			// Adds a "p" in front, e.g. "pv__00001.00002.00003.00004", the same form
			// PackageMetadataTableEntity uses for published rows.
			return $"p{GetRowKey(version)}";
		}
	}
}
