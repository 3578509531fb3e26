using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The domain package the terminal downloads: the full synchronization context, written as the
    /// server writes it and read into the terminal's lists.
    /// </summary>
    public class DomainPackageTests
    {
        /// <summary>
        /// The context over the given lists (one per entity type), every other entity type left out.
        /// </summary>
        private static SynchronizationDataTransferContext Context(params IList[] lists)
        {
            // The context has a single constructor, with one storage parameter per entity type.
            var constructor = typeof(SynchronizationDataTransferContext).GetConstructors().Single();
            var arguments = constructor.GetParameters().Select(parameter =>
            {
                // Each parameter is a generic storage; its type argument is the entity type it
                // holds.
                var entityType = parameter.ParameterType.GetGenericArguments()[0];
                // At most one list per entity type; a second list of the same type makes
                // SingleOrDefault throw.
                var list = lists.SingleOrDefault(x => x.GetType().GetGenericArguments()[0] == entityType);
                // A null storage leaves that entity type out of the package.
                return list == null ? null : Activator.CreateInstance(typeof(SynchronizationDataTransferStorage<>).MakeGenericType(entityType), list);
            }).ToArray();
            return (SynchronizationDataTransferContext)constructor.Invoke(arguments);
        }

        [Fact]
        public void DomainPackageCarriesItemsUsersCustomerAndTranslations()
        {
            var items = new List<Item> { new Item { Id = "i1", InternalId = 3, ExternalId = "X-1", Name = "Drill", LastModified = DateTimeOffset.UtcNow } };
            var acls = new List<ItemAcl> { new ItemAcl { Id = "a1", ItemId = "i1", InternalItemId = 3, Name = "Pickers" } };
            var users = new List<UserView> { new UserView { Id = "u1", Name = @"acme\anna", UserGroupId = "g1", IsLocked = true } };
            var customers = new List<CustomerSettingsView> { new CustomerSettingsView { Id = "c1", CustomerShortName = "acme", Content = new byte[] { 1, 2, 3 } } };
            var translations = new List<TranslationEntry> { new TranslationEntry { InternalId = 42, CultureCode = "de-DE", Translation = "Bohrer" } };

            var stream = new MemoryStream();
            // The stream stays open after writing so its bytes can be copied out below.
            Context(items, acls, users, customers, translations).Serialize(DataTransferFilter.Empty, stream, null, leaveOpen: true);

            var readItems = new List<Item>();
            var readAcls = new List<ItemAcl>();
            var readUsers = new List<UserView>();
            var readCustomers = new List<CustomerSettingsView>();
            var readTranslations = new List<TranslationEntry>();
            // A second context over empty lists of the same types, which reading fills.
            var context = Context(readItems, readAcls, readUsers, readCustomers, readTranslations);
            // Reading starts from a fresh stream at position 0 over the written bytes.
            context.Deserialize(new MemoryStream(stream.ToArray()));

            Assert.Equal(("i1", 3, "X-1", "Drill"), (readItems.Single().Id, readItems.Single().InternalId, readItems.Single().ExternalId, readItems.Single().Name));
            Assert.Equal(("i1", 3, "Pickers"), (readAcls.Single().ItemId, readAcls.Single().InternalItemId, readAcls.Single().Name));
            Assert.Equal((@"acme\anna", "g1", true), (readUsers.Single().Name, readUsers.Single().UserGroupId, readUsers.Single().IsLocked));
            Assert.Equal("acme", readCustomers.Single().CustomerShortName);
            Assert.Equal(new byte[] { 1, 2, 3 }, readCustomers.Single().Content);
            // The translation is read back with Id "42", taken from its InternalId 42.
            Assert.Equal(("42", "de-DE", "Bohrer"), (readTranslations.Single().Id, readTranslations.Single().CultureCode, readTranslations.Single().Translation));
            // Five entities in all, one in each list.
            Assert.Equal(5, context.TotalCount);
        }
    }
}
