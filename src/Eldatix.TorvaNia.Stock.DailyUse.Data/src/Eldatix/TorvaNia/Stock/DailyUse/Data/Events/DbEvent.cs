/*
 * Database entity and Entity Framework mapping for stored events. The serialized event sits in
 * Data alongside its type name, customer, device and timestamps, and all of it maps to the Event
 * table in the Stock schema.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    public class DbEvent : IIdentifyableType, IDbIdentifyableType, ICustomerType
    {
        public int InternalId { get; set; }
        public string Id { get; set; }
        public int? CustomerId { get; set; }
        public string DeviceId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Holds the serialized event body, which DbEventExtensions.ToEvent reads back as UTF-8
        /// JSON.
        /// </summary>
        public byte[] Data { get; set; }

        public DateTimeOffset? CreatedOn { get; set; }
        public DateTimeOffset? SynchronizedOn { get; set; }
    }

    internal class DbEventMap : EntityTypeConfiguration<DbEvent>
    {
        public DbEventMap()
        {
            // Applies the shared identity configuration from the infrastructure extension before
            // the remaining property rules.
            this.ConfigureAsIdentifyableType();

            // The CLR type stays nullable, but the column is required. Entity Framework validation
            // therefore rejects saving a DbEvent whose CustomerId is null.
            Property(x => x.CustomerId).IsRequired();
            Property(x => x.DeviceId).IsRequired().HasMaxLength(50);
            // The Type column holds at most 100 characters, and DeviceId at most 50.
            Property(x => x.Type).HasMaxLength(100).IsRequired();
            Property(x => x.Data).IsRequired();
            Property(x => x.CreatedOn).IsOptional();
            Property(x => x.SynchronizedOn).IsOptional();

            // Maps to table Event in schema Stock.
            ToTable("Event", "Stock");
        }
    }
}
