/*
 * Concrete package record read from JSON or storage. Id and VersionString form its composite key,
 * and a VersionWrapper keeps the string in step with the Version property. Dependencies sit in a
 * settable list and are exposed through the interface as a read-only sequence. Two records are
 * equal when their exact types, ids and versions match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Converters;


namespace Eldatix.CD.Manager.Pkg.Repository.Implementation
{
	[DebuggerDisplay("{GetType().Name}: {Id} - {Version}")]
	internal class PackageMetadata : IPackageMetadata
    {
        private readonly VersionWrapper _version;

        
        public PackageMetadata()
        {
            _version = new VersionWrapper();
            // Starting with an empty list means a package whose JSON has no dependencies still
            // yields an empty sequence.
            DependenciesList = new List<IDependency>();
        }


        [Key]
        public string Id { get; set; }


        [Key]
        public string VersionString
        {
            get => _version.VersionString;
            set => _version.VersionString = value;
        }


        public Contracts.PackageType PackageType { get; set; }


        [Required]
        public List<IDependency> DependenciesList { get; set; }

        public long FileSize { get; set; }

        public DateTimeOffset? FileLastModified { get; set; }

        public string FileName { get; set; }


        [NotMapped]
        public Version Version
        {
            get => _version.Version;
            set => _version.Version = value;
        }


        [NotMapped]
        public string IdWithVersion => $"{Id}.{Version}";


        [NotMapped]
        IEnumerable<IDependency> IPackageMetadata.Dependencies => DependenciesList ?? new List<IDependency>();


        public int? StartupPriority { get; set; }
        public DateTimeOffset? AutoUpdateFrom { get; set; }


        #region Equality members


        protected bool Equals(PackageMetadata other)
        {
            // Dependencies, file data and startup settings take no part in equality.
            return string.Equals(Id, other.Id) && Equals(Version, other.Version);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This requires an exact type match, so an instance of a derived type never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((PackageMetadata) obj);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                return ((Id?.GetHashCode() ?? 0) * 397) ^ (Version?.GetHashCode() ?? 0);
            }
        }
        
        #endregion
    }
}
