/*
 * Concrete dependency record: a package id plus minimum and maximum versions, each held in a
 * VersionWrapper so the string properties used for storage and JSON stay consistent with the
 * Version properties. The parameterless constructor serves deserialization, which fills Id and the
 * version strings through the setters; the internal constructor builds one from Version values.
 * Equality and hashing use the id and both bounds.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Converters;


namespace Eldatix.CD.Manager.Pkg.Repository.Implementation
{
	[DebuggerDisplay("{GetType().Name}: {Id} ({MinVersionString} - {MaxVersionString})")]
	internal class Dependency : IDependency
    {
        private readonly VersionWrapper _minVersion;
        private readonly VersionWrapper _maxVersion;
        
        
        public Dependency()
        {
            _minVersion = new VersionWrapper();
            _maxVersion = new VersionWrapper();
        }


        internal Dependency(string id, Version minVersion, Version maxVersion)
        {
            Id = id;
            _minVersion = new VersionWrapper();
            _maxVersion = new VersionWrapper();
            // The wrappers must exist before these setters run, because the setters write straight
            // into them.
            MinVersion = minVersion;
            MaxVersion = maxVersion;
        }


        public string Id { get; set; }


        public string MinVersionString
        {
            get => _minVersion.VersionString;
            set => _minVersion.VersionString = value;
        }


        public string MaxVersionString
        {
            get => _maxVersion.VersionString;
            set => _maxVersion.VersionString = value;
        }


        /// <summary>
        /// Combines the id and both version strings into one key of the form Id &lt;min - max&gt;;
        /// a null bound leaves that slot empty.
        /// </summary>
        [Key]
        public string IdWithVersions => $"{Id} <{MinVersionString} - {MaxVersionString}>";


        [NotMapped]
        public Version MinVersion
        {
            get => _minVersion.Version;
            set => _minVersion.Version = value;
        }


        [NotMapped]
        public Version MaxVersion
        {
            get => _maxVersion.Version;
            set => _maxVersion.Version = value;
        }

        #region Equality members


        private bool Equals(Dependency other)
        {
            // The id comparison is ordinal and case-sensitive; versions compare by value, and two
            // null bounds count as equal.
            return string.Equals(Id, other.Id) && Equals(MinVersion, other.MinVersion) && Equals(MaxVersion, other.MaxVersion);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Dependency && Equals((Dependency)obj);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Each part is mixed in by multiplying by 397 and XOR-ing. Null parts count as 0,
                // and unchecked lets the multiplication wrap on overflow instead of throwing.
                var hashCode = Id?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (MinVersion?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (MaxVersion?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        #endregion
    }
}
