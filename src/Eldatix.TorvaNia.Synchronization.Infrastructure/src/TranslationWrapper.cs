/*
 * Presents a TranslationEntryEntityWraper as an IEntity, so translation entries can pass through
 * code that works on IEntity. Each IEntity member forwards straight to the wrapped Item.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Translations;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public class TranslationWrapper : IEntity
    {
        public TranslationEntryEntityWraper Item { get; private set; }

        /// <summary>
        /// With this constructor Item stays null. Because its setter is private, the forwarding
        /// members below would throw a NullReferenceException on any access.
        /// </summary>
        public TranslationWrapper()
        {
        }

        public TranslationWrapper(TranslationEntryEntityWraper item)
        {
            this.Item = item;
        }
        
        /// <summary>
        /// These members read and write Item's own fields inherited from Entity, not those of
        /// Item.TranslationEntity. The wrapper constructors shown copy nothing between the two.
        /// </summary>
        public string Id { get { return Item.Id; } set { Item.Id = value; } }
        public bool IsDeleted { get { return Item.IsDeleted; } set { Item.IsDeleted = value; } }
        public int? Version { get { return Item.Version; } set { Item.Version = value; } }
        public int? CustomerId { get { return Item.CustomerId; } set { Item.CustomerId = value; } }
        public DateTimeOffset? LastModified { get { return Item.LastModified; } set { Item.LastModified = value; } }
        public int InternalId { get { return Item.InternalId; } set { Item.InternalId = value; } }
    }
}
