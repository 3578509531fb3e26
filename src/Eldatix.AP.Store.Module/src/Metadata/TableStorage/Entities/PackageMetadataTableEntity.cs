/*
 * Builds the table rows that index a package's metadata, each holding the same JSON-serialized
 * metadata under a different key. CreateList yields a row keyed by id and version, a row keyed by
 * file name in a shared partition, and optionally a published row whose key starts with "p". The
 * static key methods let readers build the same keys for point lookups.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.AP.Store.Module.Metadata.TableStorage.Entities
{
	public class PackageMetadataTableEntity : TableEntity
	{
		/// <summary>
		/// Every file-name row shares this single partition, so lookup by file name needs no id.
		/// </summary>
		public const string FilenamePartition = "filename";

		public static List<PackageMetadataTableEntity> CreateList(IPackageMetadata metadata, bool includePublished = false)
		{
			// Create with published false gives the plain version row key, e.g.
			// "v__00001.00000.00000.00000" for 1.0.0.0.
			var entities = new List<PackageMetadataTableEntity>
			{
				Create(metadata),
				new PackageMetadataTableEntity(metadata, metadata.FileName),
			};
			
			if (includePublished)
			{
				// The published row has the same partition but key "pv__…", so it sorts apart from
				// the plain version rows.
				var published = Create(metadata, true);
				entities.Add(published);
			}
			
			return entities;
		}

		public static PackageMetadataTableEntity Create(IPackageMetadata metadata, bool published = false)
		{
			return new PackageMetadataTableEntity(metadata, published);
		}

		public string Metadata { get; set; }

		// ReSharper disable once MemberCanBePrivate.Global
		public PackageMetadataTableEntity()
		{
		}

		private PackageMetadataTableEntity(IPackageMetadata metadata)
		{
			PartitionKey = GetPartitionKey(metadata.Id);
			RowKey = GetRowKey(metadata.Version);
			Metadata = JsonConvert.SerializeObject(metadata);
		}

		private PackageMetadataTableEntity(IPackageMetadata metadata, bool published)
		{
			PartitionKey = GetPartitionKey(metadata.Id);
			RowKey = GetRowKey(metadata.Version, published);
			Metadata = JsonConvert.SerializeObject(metadata);
		}

		private PackageMetadataTableEntity(IPackageMetadata metadata, string filename)
		{
			// The partition is the constant, not the id, so two packages with the same lower-cased
			// file name map to the same row.
			PartitionKey = FilenamePartition;
			RowKey = GetRowKey(filename);
			Metadata = JsonConvert.SerializeObject(metadata);
		}

		public IPackageMetadata GetMetadata()
		{
			return JsonConvert.DeserializeObject<IPackageMetadata>(Metadata);
		}

		public static string GetPartitionKey(string id)
		{
			return id.ToLowerInvariant();
		}

		public static string GetRowKey(Version version, bool published = false)
		{
			return $"{(published ? "p" : string.Empty)}v__{version.ToRowKey()}";
		}

		public static string GetRowKey(string filename)
		{
			// "Setup.MSI" becomes "f__setup.msi", making file-name lookups case-insensitive.
			return $"f__{filename.ToLowerInvariant()}";
		}
	}
}
