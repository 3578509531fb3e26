using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Validation;
using TorvaNia.Services.Tests;
using Xunit;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;

namespace Stock.Tests
{
    /// <summary>
    /// Device settings, shop-floor privileges, the item location assignment views and the item
    /// translation checks, run on in-memory repositories.
    /// </summary>
    public class ServicesBTests
    {
        private sealed class InMemoryDeviceSettingsRepository : ServicesInMemoryRepository<DeviceSettings>, IDeviceSettingsRepository { }

        private sealed class InMemoryShopFloorPrivilegesRepository : ServicesInMemoryRepository<ShopFloorPrivileges>, IShopFloorPrivilegesRepository
        {
            public InMemoryShopFloorPrivilegesRepository(params ShopFloorPrivileges[] items) : base(items) { }
        }

        private sealed class InMemoryItemCustomFieldValueRepository : ServicesInMemoryRepository<ItemCustomFieldValue>, IItemCustomFieldValueRepository
        {
            public InMemoryItemCustomFieldValueRepository(params ItemCustomFieldValue[] items) : base(items) { }
        }

        private sealed class InMemoryItemTranslationRepository : ServicesInMemoryRepository<ItemTranslation>, IItemTranslationRepository { }
        private sealed class InMemoryTransferListItemRepository : ServicesInMemoryRepository<TransferListItem>, ITransferListItemRepository
        {
            public InMemoryTransferListItemRepository(params TransferListItem[] items) : base(items) { }
        }

        /// <summary>
        /// For a cloud device the session fields are cleared, occupied locations are shown and
        /// synchronization is forced to manual.
        /// </summary>
        [Fact]
        public void DeviceSettingsOfACloudDeviceLoseSessionFieldsAndSynchronizeManually()
        {
            var cloud = new Device { Id = "D1", IsCloud = true };
            var repository = new InMemoryDeviceSettingsRepository();
            var service = new DeviceSettingsService(repository, new InMemoryDeviceRepository(cloud), new ObjectCopier());

            using (new Principal(1))
            {
                // Pull is asked for here but is stored as Manual.
                service.Add(new DeviceSettings { DeviceId = "D1", TimeForLogout = 30, ShouldAutoLogout = true, Language = "de-DE", SynchronizationType = SynchronizationType.Pull });
            }

            var stored = repository.Items.Single();
            // Add assigns an id when none is given.
            Assert.NotNull(stored.Id);
            Assert.Null(stored.TimeForLogout);
            Assert.Null(stored.ShouldAutoLogout);
            Assert.Null(stored.Language);
            Assert.True(stored.ShowOccupiedLocationsDuringAssign);
            Assert.Equal(SynchronizationType.Manual, stored.SynchronizationType);
        }

        [Fact]
        public void ShopFloorPrivilegesComeFromTheUserThenTheGroupThenAllowEverything()
        {
            var user = new ShopFloorPrivileges { Id = "P1", Type = AclType.User, Name = "anna", CanSeePrice = false };
            var group = new ShopFloorPrivileges { Id = "P2", Type = AclType.Group, Name = "workers", CanRestock = false };
            var service = new ShopFloorPrivilegesService(new InMemoryShopFloorPrivilegesRepository(user, group));

            using (new Principal(7))
            {
                // Anna matches both a user entry and the group; the user entry wins.
                Assert.Same(user, service.Get("anna", "workers"));
                // Ben has no user entry, so the group entry is used.
                Assert.Same(group, service.Get("ben", "workers"));
                // Neither matches, so a fallback is built: the group name with "(Group)" as id,
                // the customer id from the principal, every privilege allowed.
                var fallback = service.Get("ben", "guests");
                Assert.Equal("guests(Group)", fallback.Id);
                Assert.Equal(7, fallback.CustomerId);
                Assert.True(fallback.CanRestock && fallback.CanSeePrice && fallback.CanPickItems);
            }
        }

        [Fact]
        public void ItemLocationAssignmentViewsCarryLocationDeviceAndCustomFields()
        {
            // The commissioning status, the inactive storage device and the single-quantity
            // capability are what the view's locked, editable and single-quantity flags are
            // checked against.
            var device = new Device { Id = "D1", Name = "Cabinet", Stock = new Eldatix.TorvaNia.Stock.Stock { Name = "Main" }, DeviceInformation = new DeviceInformation { Status = DeviceStatus.Commissioning } };
            var storage = new StorageDevice { Id = "S1", DeviceId = "D1", Device = device, Status = StorageDeviceStatus.Inactive, Capabilities = StorageDeviceCapability.SingleQuantityOnLocation };
            var location = new StockLocation { Id = "L1", Name = "A-01", StorageDevice = storage };
            var item = new Item { Id = "I1", Name = "Drill", ExternalId = "E1", Type = ItemType.Durable, VendorItem = new VendorItem { VendorId = "V1" }, ManufacturerItem = new ManufacturerItem() };
            var assignments = new InMemoryItemLocationAssignmentRepository(
                new ItemLocationAssignment { Id = "A1", ItemId = "I1", Item = item, LocationId = "L1", Location = location, Quantity = 3 },
                new ItemLocationAssignment { Id = "A2", ItemId = "I2", Item = new Item { Id = "I2", VendorItem = new VendorItem(), ManufacturerItem = new ManufacturerItem() }, LocationId = "L1", Location = location });
            var service = new ItemLocationAssignmentService(assignments,
                new InMemoryItemCustomFieldValueRepository(new ItemCustomFieldValue { Id = "F1", ItemId = "I1", CustomFieldId = "CF1", Value = "red" }), new ObjectCopier());

            var view = service.GetItemLocationAssignmentsForItemView("I1").Single();

            Assert.Equal(("A1", "Drill", "Cabinet", "Main", "A-01", "V1", 3), (view.Id, view.ItemName, view.DeviceName, view.StockName, view.LocationName, view.VendorId, view.Quantity));
            Assert.True(view.IsDeviceLocked && view.IsStorageDeviceEditable && view.IsSingleQuantityOnLocation);
            Assert.Equal("red", view.CustomFieldValues.Single().Value);
            // Looked up by the location id, both assignments at L1 are listed.
            Assert.Equal(2, service.GetItemLocationAssignmentForIdView("L1").Count());
        }

        [Fact]
        public void ItemTranslationsNeedASupportedLanguageAndAtMost400Characters()
        {
            var service = new ItemTranslationValidationService(new InMemoryItemTranslationRepository(), new InMemoryItemRepository(), null, StockEventSource.AdministrationLog);
            string Key(EntityValidationResult result) =>
                result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

            using (new Principal(1))
            {
                Assert.Equal("UnsupportedLanguage", Key(service.ValidateBeforeTransform(new ClientItemTranslation { ItemId = "I1", CultureCode = "xx-XX", Translation = "a" })));
                // A missing translation text is invalid even with a supported language.
                Assert.Equal("ItemTranslationInvalid", Key(service.ValidateBeforeTransform(new ClientItemTranslation { ItemId = "I1", CultureCode = "de-DE" })));
                // 400 characters is still accepted; the limit is inclusive.
                Assert.Null(Key(service.ValidateBeforeTransform(new ClientItemTranslation { ItemId = "I1", CultureCode = "de-DE", Translation = new string('a', 400) })));
                Assert.Equal("ItemTranslationTooLong", Key(service.ValidateBeforeTransform(new ClientItemTranslation { ItemId = "I1", CultureCode = "de-DE", Translation = new string('a', 401) })));
            }
        }

        [Fact]
        public void TransferListRowFromTheClientKeepsTheStoredPickedAndCancelledQuantities()
        {
            var stored = new TransferListItem { Id = "R1", TransferListId = "T1", ItemId = "I1", RequestedQuantity = 10, PickedQuantity = 3, CancelledQuantity = 2 };
            var service = new Eldatix.TorvaNia.Stock.Services.Transformation.TransferListItemTransformationService(
                new InMemoryTransferListItemRepository(stored), null, null, null, null);

            // 5 still open on the client, with 3 picked and 2 cancelled stored, is a request of 10.
            var row = service.Transform(new ClientTransferListItem { Id = "R1", TransferListId = "T1", ItemId = "I1", QuantityForTransfer = 5 });
            Assert.Equal((10, 3, 2), (row.RequestedQuantity, row.PickedQuantity, row.CancelledQuantity));
        }

        private sealed class CapturingEmailHandler : IEmailHandler
        {
            public Email Email;
            public string ZipText;

            public bool HandleEmail(Email email) => HandleEmail(email, out _);

            public bool HandleEmail(Email email, out string failReason)
            {
                Email = email;
                // The zip's directory holds the entry names as plain text.
                var zip = new MemoryStream();
                // Single throws unless exactly one attachment's name starts with Logs_.
                email.Attachments.Single(a => a.FileName.StartsWith("Logs_")).Stream.CopyTo(zip);
                ZipText = System.Text.Encoding.ASCII.GetString(zip.ToArray());
                failReason = null;
                return true;
            }
        }

        /// <summary>
        /// Only Brand1 has a support address.
        /// </summary>
        private sealed class FixedEmailSettingsProvider : IRemoteEmailSettingsProvider
        {
            public Task<EmailSettings> GetEmailSettingsAsync() =>
                Task.FromResult(new EmailSettings { From = "noreply@example.com", SupportEmails = new Dictionary<string, string> { ["Brand1"] = "support@example.com" } });
        }

        [Fact]
        public async Task SupportEmailGoesToTheBrandsAddressWithTheNewestLogOfEachModule()
        {
            // A fresh folder per run, so log files from other runs cannot affect which log is
            // newest.
            var logs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Ages are in hours: old.log is 2 hours old, new.log and w.log 1 hour.
            foreach (var (module, file, age) in new[] { ("Api", "old.log", 2), ("Api", "new.log", 1), ("Worker", "w.log", 1) })
            {
                Directory.CreateDirectory(Path.Combine(logs, module));
                File.WriteAllText(Path.Combine(logs, module, file), file);
                // Write times are set explicitly because files written in the same instant could
                // not be told apart by age.
                File.SetLastWriteTimeUtc(Path.Combine(logs, module, file), DateTime.UtcNow.AddHours(-age));
            }

            // Points the module logs path at the temp folder; it is cleared and the folder deleted
            // in finally so later tests do not pick it up.
            AppDomain.CurrentDomain.SetData("PackageRoot.ModuleLogsPath", logs);
            var handler = new CapturingEmailHandler();
            var device = new Device { Id = "D1", Name = "Cabinet" };
            var service = new SupportService(handler, new FixedEmailSettingsProvider(), new Eldatix.TorvaNia.Infrastructure.LogFiles.CDLogFilesIterator(), new InMemoryDeviceRepository(device));
            try
            {
                using (new Principal(1))
                {
                    await service.SendSupportEmailAsync(new SupportContact { Brand = "Brand1", DeviceId = "D1", ProblemDesc = "Door <stuck>", AttachLogs = true }, null, null);
                }
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("PackageRoot.ModuleLogsPath", null);
                Directory.Delete(logs, true);
            }

            // The recipient is the support address of the contact's brand.
            Assert.Equal(new[] { "support@example.com" }, handler.Email.To);
            // The problem description is HTML-encoded before it goes into the body.
            Assert.Contains("Door &lt;stuck&gt;", handler.Email.Body);
            Assert.Contains("Device name: Cabinet", handler.Email.Body);
            Assert.Contains(Path.Combine("Api", "new.log"), handler.ZipText);
            Assert.Contains(Path.Combine("Worker", "w.log"), handler.ZipText);
            // Only the newest log of each module is zipped.
            Assert.DoesNotContain("old.log", handler.ZipText);
        }
    }
}
