/*
 * Entity Framework 6 fluent-configuration helpers that apply shared key, required-column, length
 * and concurrency rules to entity types so each mapping does not restate them. The Acl and
 * Privileges variants first call ConfigureAsEntity or ConfigureAsSyncEntity, then set Id's maximum
 * length again to 150. That order matters because the later HasMaxLength call replaces the base
 * limit of 50. HasUniqueIndexAnnotation is separate and marks a single column for a unique
 * database index.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using System;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public static class TypeConfigurationExtensions
    {
        /// <summary>
        /// Columns given the same indexName with different columnOrder values join one composite
        /// unique index. The index is clustered only when the name ends in "_Clustered", and the
        /// match is case-sensitive: "IX_Code_Clustered" gives a clustered index, while "IX_Code" or
        /// "IX_Code_clustered" does not.
        /// </summary>
        public static PrimitivePropertyConfiguration HasUniqueIndexAnnotation(this PrimitivePropertyConfiguration property, string indexName, int columnOrder)
        {

            IndexAnnotation indexAnnotation = new IndexAnnotation(new System.ComponentModel.DataAnnotations.Schema.IndexAttribute(indexName, columnOrder)
            {
                IsUnique = true,
                IsClustered = indexName.EndsWith("_Clustered")
            });

            return property.HasColumnAnnotation(IndexAnnotation.AnnotationName, indexAnnotation);
        }

        /// <summary>
        /// Matches ConfigureAsEntity except that no Id column is mapped, so nested rows are
        /// identified only by the database-generated InternalId.
        /// </summary>
        public static void ConfigureAsNestedEntity<T>(this EntityTypeConfiguration<T> entity) where T : ComplexType
        {
            entity.HasKey(x => x.InternalId);

            entity.Property(x => x.InternalId).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            entity.Property(x => x.CustomerId).IsRequired();

            entity.Property(x => x.CreatedOn).IsRequired();

            entity.Property(x => x.CreatedBy).IsRequired().HasMaxLength(50);

            entity.Property(x => x.LastModified).IsRequired();

            entity.Property(x => x.ModifiedBy).IsRequired().HasMaxLength(50);

            // As a concurrency token, Version's original value goes into the WHERE clause of
            // updates and deletes. If no row matches, EF throws DbUpdateConcurrencyException
            // instead of silently overwriting.
            entity.Property(x => x.Version).IsConcurrencyToken().IsRequired();
        }

        /// <summary>
        /// Maps only the surrogate key and the string Id. No customer, audit or version columns are
        /// configured.
        /// </summary>
        public static void ConfigureAsIdentifyableType<T>(this EntityTypeConfiguration<T> type) where T : class, IIdentifyableType, IDbIdentifyableType
        {
            type.HasKey(x => x.InternalId);

            type.Property(t => t.InternalId).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            type.Property(x => x.Id).IsRequired().HasMaxLength(50);
        }

        public static void ConfigureAsEntity<T>(this EntityTypeConfiguration<T> entity) where T : EntityBase
        {
            entity.HasKey(x => x.InternalId);

            entity.Property(x => x.InternalId).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            entity.Property(x => x.CustomerId).IsRequired();

            entity.Property(x => x.Id).IsRequired().HasMaxLength(50);

            entity.Property(x => x.CreatedOn).IsRequired();

            entity.Property(x => x.CreatedBy).IsRequired().HasMaxLength(50);

            entity.Property(x => x.LastModified).IsRequired();

            entity.Property(x => x.ModifiedBy).IsRequired().HasMaxLength(50);

            entity.Property(x => x.Version).IsConcurrencyToken().IsRequired();
        }

        /// <summary>
        /// ConfigureAsEntity must run first. Otherwise its 50-character Id limit would override the
        /// 150 set below.
        /// </summary>
        public static void ConfigureAsAclEntity<T>(this EntityTypeConfiguration<T> entity) where T : Acl
        {
            entity.ConfigureAsEntity();

            entity.Property(x => x.Id).HasMaxLength(150);

            entity.Property(x => x.Permissions).IsRequired();

            entity.Property(x => x.Name).IsRequired().HasMaxLength(100);

            entity.Property(x => x.Type).IsRequired();
        }

        public static void ConfigureAsPrivilegesEntity<T>(this EntityTypeConfiguration<T> entity) where T : Privileges
        {
            entity.ConfigureAsEntity();

            entity.Property(x => x.Id).HasMaxLength(150);

            entity.Property(x => x.Name).IsRequired().HasMaxLength(100);

            entity.Property(x => x.Type).IsRequired(); ;
        }

        /// <summary>
        /// Same as ConfigureAsPrivilegesEntity, but built on ConfigureAsSyncEntity, so InternalId
        /// is not generated by the database.
        /// </summary>
        public static void ConfigureAsPrivilegesSyncEntity<T>(this EntityTypeConfiguration<T> entity) where T : Privileges
        {
            entity.ConfigureAsSyncEntity();

            entity.Property(x => x.Id).HasMaxLength(150);

            entity.Property(x => x.Name).IsRequired().HasMaxLength(100);

            entity.Property(x => x.Type).IsRequired(); ;
        }

        /// <summary>
        /// Same as ConfigureAsAclEntity, but built on ConfigureAsSyncEntity, so InternalId is not
        /// generated by the database.
        /// </summary>
        public static void ConfigureAsAclSyncEntity<T>(this EntityTypeConfiguration<T> entity) where T : Acl
        {
            entity.ConfigureAsSyncEntity();

            entity.Property(x => x.Id).HasMaxLength(150);

            entity.Property(x => x.Permissions).IsRequired();

            entity.Property(x => x.Name).IsRequired().HasMaxLength(100);

            entity.Property(x => x.Type).IsRequired();
        }

        public static void ConfigureAsSyncEntity<T>(this EntityTypeConfiguration<T> entity) where T : Entity
        {
            entity.HasKey(x => x.InternalId);

            // With None, the caller must assign InternalId before inserting. A missing value is
            // saved as the type's default, and a repeated value violates the primary key.
            entity.Property(t => t.InternalId).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

            entity.Property(x => x.CustomerId).IsRequired();

            entity.Property(x => x.Id).IsRequired().HasMaxLength(50);

            entity.Property(x => x.CreatedOn).IsRequired();

            entity.Property(x => x.CreatedBy).IsRequired().HasMaxLength(50);

            entity.Property(x => x.LastModified).IsRequired();

            entity.Property(x => x.ModifiedBy).IsRequired().HasMaxLength(50);

            entity.Property(x => x.Version).IsConcurrencyToken().IsRequired();

        }

        /// <summary>
        /// Sets no key. This helper only adds the LastModified and Version rules, so the key must
        /// be configured by another helper or mapping.
        /// </summary>
        public static void ConfigureAsModifyableType<T>(this EntityTypeConfiguration<T> entity) where T : class, IModifyableType
        {
            entity.Property(x => x.LastModified).IsRequired();

            entity.Property(x => x.Version).IsConcurrencyToken().IsRequired();
        }
    }
}
