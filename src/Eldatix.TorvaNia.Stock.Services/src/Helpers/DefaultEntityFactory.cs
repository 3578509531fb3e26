/*
 * Builds the default and demo records of a stock setup as fresh in-memory objects; it stores
 * nothing itself. The default chain starts with a cost allocation set. A stock and a cost
 * allocation level both take the set's id, and numbered definitions take the level's id, so the
 * set's id and then the level's id must be known before the later calls. The demo path makes a
 * device for a stock, a storage device for that device, six items, and extras for each item. These
 * link to one another through ids the caller passes in a dictionary keyed by names such as
 * "device1", "vendor1" or an item's ExternalId. The only outside state read is
 * SynchronizationSettings.Instance and the DemoResources image bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Resources;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    /// <summary>
    /// Keeps no fields besides the two constants, and every method builds new objects on each call,
    /// so no result is shared between calls.
    /// </summary>
    public static class DefaultEntityFactory
    {
        /// <summary>
        /// Id given to every demo entity built here, so all demo objects returned together carry
        /// this same Id and nothing in this class makes them distinct; the one exception is the
        /// service calibration of "item1", which has its own literal Id.
        /// </summary>
        public const string DemoID = "Demo.#ID#";
        /// <summary>
        /// Id given to every default entity: stock, cost allocation set, level and definition. The
        /// links between these entities go through the id arguments the caller passes, never
        /// through this value.
        /// </summary>
        public const string DefaultId = "Default.#ID#";

        /// <summary>
        /// Builds the default stock of type StockType.Default named "Stock". defaultCaSetId is
        /// copied into CostAllocationSetId unchanged, so the caller must pass the id under which
        /// the set from CreateCostAllocationSet is known; a null is passed straight through without
        /// a check.
        /// </summary>
        public static Stock CreateStock(string defaultCaSetId)
        {
            return new Stock()
            {
                Id = DefaultId,
                Name = "Stock",
                Type = StockType.Default,
                CostAllocationSetId = defaultCaSetId
            };
        }

        /// <summary>
        /// Builds the default cost allocation set with ExternalId "default" and name "Default set".
        /// It takes no input, so two calls give equal but separate objects. The id this set ends up
        /// with feeds CreateStock and CreateCostAllocationLevel.
        /// </summary>
        public static CostAllocationSet CreateCostAllocationSet()
        {
            return new CostAllocationSet()
            {
                Id = DefaultId,
                ExternalId = "default",
                Name = "Default set"
            };
        }

        /// <summary>
        /// Builds the single default level. Order 1 makes it the first level, its values are free
        /// text, and it is marked physical, validated and not required. levelTypeId and
        /// defaultCaSetId are copied as given. The set id ties the level to the set from
        /// CreateCostAllocationSet, and the level's own id is what CreateCostAllocationDefinition
        /// expects next.
        /// </summary>
        public static CostAllocationLevel CreateCostAllocationLevel(string levelTypeId, string defaultCaSetId)
        {
            return new CostAllocationLevel()
            {
                Id = DefaultId,
                Order = 1,
                LevelTypeId = levelTypeId,
                Type = CostAllocationValueType.Text,
                SetId = defaultCaSetId,
                IsPhysical = true,
                IsRequired = false,
                IsValidated = true
            };
        }

        /// <summary>
        /// Builds one active text value under the level given by costAllocationLevelId, naming it
        /// from number through string.Format. For example, number 3 yields "Machine 3"; 0 or a
        /// negative number is formatted the same way with no check. Calling it in a loop gives
        /// distinct values that all carry DefaultId.
        /// </summary>
        public static CostAllocationDefinition CreateCostAllocationDefinition(int number, string costAllocationLevelId)
        {
            return new CostAllocationDefinition()
            {
                Id = DefaultId,
                LevelId = costAllocationLevelId,
                Value = string.Format("Machine {0}", number),
                IsActive = true
            };
        }

        /// <summary>
        /// Builds a demo device with the caller's name, marked as a cloud device and bound to
        /// defaultStockId. OverrideStockCostAllocationSet false keeps the device on the stock's
        /// cost allocation set. The settings are attached after the initializer, on the same object
        /// that is returned.
        /// </summary>
        public static Device CreateDemoDevice(string name, string defaultStockId)
        {
            Device device = new Device()
            {
                Id = DemoID,
                Name = name,
                IsCloud = true,
                StockId = defaultStockId,
                OverrideStockCostAllocationSet = false
            };
            // The synchronization period is read from SynchronizationSettings.Instance at call
            // time, so a changed default there shows up in devices created afterwards.
            // TimeForLogout is in milliseconds: TimeSpan.FromMinutes(10).TotalMilliseconds is
            // 600000.0, which is cast to the int 600000. The settings also choose pin code login,
            // push synchronization, the demand picking flow and one package picked by default, and
            // they set every shown or allowed flag to true. Language "en-US" matches the first
            // translation of each item in GetDemoItemData.
            device.DeviceSettings = new DeviceSettings()
            {
                AuthenticationType = AuthenticationType.PinCode,
                SynchronizationPeriodInMilliseconds = SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds,
                SynchronizationType = SynchronizationType.Push,
                AutoUpdateAtHours = 0,
                AutoUpdateAtMinutes = 0,
                TimeForLogout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds,
                Language = "en-US",
                PickingFlow = PickingFlow.Demand,
                AreLoanItemsShown = true,
                ArePricesShown = true,
                ArePicturesShown = true,
                IsNewsFeedShown = true,
                IsQuantityChangeAllowed = true,
                DefaultPickQuantity = 1,
                PickQuantityType = QuantityType.Package,
                ShowOccupiedLocationsDuringAssign = true,
                ShowPriceAs = PriceType.OneTime
            };

            return device;
        }

        /// <summary>
        /// Builds the demo storage device attached to the device stored under the "device1" key.
        /// The dictionary indexer throws KeyNotFoundException if that key is missing, so that
        /// device's id must be recorded first. Each of the three dimensions spans the strings "1"
        /// to "3". The eight location ids used in GetDemoItemData, such as "01-01-01" and
        /// "01-03-02", keep each part within 01 to 03. Capabilities are taken from
        /// StorageDeviceType.DefaultCapabilities.
        /// </summary>
        public static StorageDevice CreateDemoStorageDevice(IDictionary<string, string> demoEntityIDs)
        {
            StorageDevice storageDevice = new StorageDevice()
            {
                Id = DemoID,
                Name = "Open storage",
                DeviceType = DeviceType.Fixed,
                DeviceId = demoEntityIDs["device1"],
                FirstDimension = new Range() { From = "1", To = "3" },
                SecondDimension = new Range() { From = "1", To = "3" },
                ThirdDimension = new Range() { From = "1", To = "3" },
                DefaultStockLocationDimension = new Dimension()
                {
                    X = 500,
                    Y = 400,
                    Z = 400
                },
                Status = StorageDeviceStatus.Assigned,
                Capabilities = StorageDeviceType.DefaultCapabilities[string.Empty],
            };
            return storageDevice;
        }

        /// <summary>
        /// Builds the six demo items in a fixed order: two tools, "item1" and "item2", then four
        /// spares, "spare1", "spare2", "insert1" and "insert2". These ExternalId values are the
        /// strings that GetDemoItemData and GetDemoItemSparePartData switch on and use as keys into
        /// demoEntityIDs. The dictionary must hold "vendor1", "vendor2", "manufacturer1" and the
        /// category names "Turning holders", "Hand tools", "Spare parts" and "Inserts". Any missing
        /// key throws before the array is returned.
        /// </summary>
        public static Item[] CreateDemoItems(IDictionary<string, string> demoEntityIDs)
        {
            // All six items share these values: active status, Large classification, not quoted,
            // not serialized, not an assembly, default units, critical level 100 and an estimated
            // usage cost of 100. Each has vendor "vendor1" and manufacturer "manufacturer1" with
            // matching order codes, and fresh empty TimePeriod and Dimension objects for vendor
            // lead time and package size. "item2" has no category. "spare1" and "spare2" have no
            // GTC classification or bar code. "spare2", "insert1" and "insert2" buy in packages of
            // 10, and only the inserts set PackageQuantity. "insert2" points to "insert1" by its
            // external id string, not through demoEntityIDs.
            return new[]
            {
                new Item()
                {
                    // "item1" is the only item with a service calibration, which is why
                    // HasServiceCalibration is true only here. The calibration is a reconditioning
                    // by the vendor under "vendor2", with a lead time of 4 weeks and price 0. It
                    // carries its own fixed Id instead of DemoID and leaves NumberOfTimesUsed
                    // null. The vendor price is 320 per piece, bought one at a time.
                    Id = DemoID,
                    Name = "Turning tool",
                    ExternalId = "item1",
                    Type = ItemType.Tool,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = demoEntityIDs["Turning holders"],
                    GtcClassification = "TRNGIBI",
                    IsQuoted = false, IsSerialized = false,
                    VendorItem = new VendorItem()
                    {
                        OrderCode = "123", PricePerPiece = 320, VendorId = demoEntityIDs["vendor1"],
                        BarCode = "26188669", PurchasePackageQuantity = 1,
                        LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                    },
                    HasServiceCalibration = true,
                    ServiceCalibration = new ServiceCalibration()
                    {
                        Id ="Demo.ServiceCalibration.1", Type = ServiceType.Recondition, NumberOfTimesUsed = null,
                        ServiceVendorId = demoEntityIDs["vendor2"],
                        LeadTime = new TimePeriod()
                        {
                            Value = 4,
                            Units = TimeUnits.Weeks
                        },
                        Code = "123456", Price = 0
                    },
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "123" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                },
                new Item()
                {
                    Id = DemoID,
                    Name = "Adaptor",
                    ExternalId = "item2",
                    Type = ItemType.Tool,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = null,
                    GtcClassification = "ADPRS",
                    IsQuoted = false, IsSerialized = false,
                    VendorItem = new VendorItem()
                    {
                        OrderCode = "101", PricePerPiece = 250, VendorId = demoEntityIDs["vendor1"],
                        BarCode = "12050496", PurchasePackageQuantity = 1,
                        LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                    },
                    HasServiceCalibration = false,
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "101" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                },
                new Item()
                {
                    Id = DemoID,
                    Name = "Service tool",
                    ExternalId = "spare1",
                    Type = ItemType.Spare,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = demoEntityIDs["Hand tools"],
                    GtcClassification = null,
                    IsQuoted = false, IsSerialized = false,
                    VendorItem = new VendorItem()
                    {
                        OrderCode = "456", PricePerPiece = 5, VendorId = demoEntityIDs["vendor1"],
                        BarCode = null, PurchasePackageQuantity = 1,
                        LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                    },
                    HasServiceCalibration = false,
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "456" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                },
                new Item()
                {
                    Id = DemoID,
                    Name = "Washer",
                    ExternalId = "spare2",
                    Type = ItemType.Spare,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = demoEntityIDs["Spare parts"],
                    GtcClassification = null,
                    IsQuoted = false, IsSerialized = false,
                    VendorItem = new VendorItem()
                        { OrderCode = "789", PricePerPiece = 1, VendorId = demoEntityIDs["vendor1"],
                            BarCode = null, PurchasePackageQuantity = 10,
                            LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                        },
                    HasServiceCalibration = false,
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "789" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                },
                new Item()
                {
                    Id = DemoID,
                    Name = "Insert",
                    ExternalId = "insert1",
                    Type = ItemType.Spare,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = demoEntityIDs["Inserts"],
                    GtcClassification = "INSI",
                    PackageQuantity = 10,
                    IsQuoted = false, IsSerialized = false,
                    VendorItem = new VendorItem()
                    {
                        OrderCode = "112", PricePerPiece = 25, VendorId = demoEntityIDs["vendor1"],
                        BarCode = "26265954", PurchasePackageQuantity = 10,
                        LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                    },
                    HasServiceCalibration = false,
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "112" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                },
                new Item()
                {
                    Id = DemoID,
                    Name = "Insert",
                    ExternalId = "insert2",
                    Type = ItemType.Spare,
                    Status = ItemStatus.Active,
                    Classification = ItemClassification.Large,
                    CategoryId = demoEntityIDs["Inserts"],
                    GtcClassification = "INSI",
                    PackageQuantity = 10,
                    IsQuoted = false, IsSerialized = false,
                    AlternativeItemId = "insert1",
                    VendorItem = new VendorItem()
                    {
                        OrderCode = "131", PricePerPiece = 30, VendorId = demoEntityIDs["vendor1"],
                        BarCode = "0963154948", PurchasePackageQuantity = 10,
                        LeadTime = new TimePeriod(), PackageDimension = new Dimension()
                    },
                    HasServiceCalibration = false,
                    ManufacturerItem = new ManufacturerItem()
                    { ManufacturerId = demoEntityIDs["manufacturer1"], OrderCode = "131" },
                    UsageCost = new UsageCost()
                    {
                        Cost = 100,
                        Structure = UsageCostStructure.Estimated
                    },
                    Units = QuantityUnits.Default,
                    CriticalLevel = 100,
                    IsAssembly = false
                }
            };
        }

        /// <summary>
        /// Returns the spare-part relations of one demo item, wrapped in an InternalDemoItem whose
        /// other members stay unset. Only "item1" has any relations. Every other value, including
        /// an unknown or null externalId, reaches the default branch and gets an empty array.
        /// Callers can therefore iterate the result without a null check, and those inputs never
        /// throw.
        /// </summary>
        public static InternalDemoItem GetDemoItemSparePartData(string externalId, IDictionary<string, string> demoEntityIDs)
        {
            // The comparison is exact and case-sensitive, so "Item1" takes the default branch.
            switch (externalId)
            {
                // This branch reads "item1", "spare1" and "spare2" from the dictionary; any
                // missing key throws KeyNotFoundException.
                case "item1":
                    return new InternalDemoItem()
                    {
                        SparePartRelations = new[]
                        {
                            new SparePartRelation()
                            {
                                // Links one "spare1" with Positions "6" and one "spare2" with
                                // Positions "3". Positions is a string, not a number.
                                Id = DemoID,
                                ItemId = demoEntityIDs["item1"], SparePartId = demoEntityIDs["spare1"],
                                Quantity = 1, Positions = "6"
                            },
                            new SparePartRelation()
                            {
                                Id = DemoID,
                                ItemId = demoEntityIDs["item1"], SparePartId = demoEntityIDs["spare2"],
                                Quantity = 1, Positions = "3"
                            }
                        }
                    };
                // An empty array rather than null, so an item without spare parts looks the same
                // to callers as a list with no entries.
                default:
                    return new InternalDemoItem()
                    {
                        SparePartRelations = new SparePartRelation[] { }
                    };
            }
        }

        /// <summary>
        /// Returns the setup for one demo item. It holds a device assignment to the device under
        /// "device1", one or two location assignments, an en-US and a de-DE description, and an
        /// image document. Each branch reads demoEntityIDs[externalId] and
        /// demoEntityIDs["device1"], so both keys must exist. DocumentStream is a new MemoryStream
        /// over the matching DemoResources entry, starts at position 0 and belongs to the caller.
        /// Every document is an Image with ReferenceType TransactionItem and ShowOnSfi false.
        /// </summary>
        public static InternalDemoItem GetDemoItemData(string externalId, IDictionary<string, string> demoEntityIDs)
        {
            // The cases match the six ExternalId values from CreateDemoItems. Any other string, or
            // one that differs only in case, reaches the throwing default, unlike in
            // GetDemoItemSparePartData.
            switch (externalId)
            {
                // "item1" is the only item whose device assignment keeps between 1 and 4 with an
                // order point of 1. "item2" sets an explicit minimum too, but of 0.
                case "item1":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["item1"], DeviceId = demoEntityIDs["device1"],
                            MinQuantity = 1, MaxQuantity = 4, OrderPoint = 1, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // The preferred location "01-01-01" starts with 2 and the reserved
                                // location "01-01-02" starts with 0. That gives a starting stock
                                // of 2, inside the device range of 1 to 4.
                                Id = DemoID,
                                ItemId = demoEntityIDs["item1"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-01-01", Quantity = 2, MaxQuantity = 4
                            },
                            new ItemLocationAssignment()
                            {
                                Id = DemoID,
                                ItemId = demoEntityIDs["item1"], Rule = LocationAssignmentRule.Reserved,
                                LocationId = "01-01-02", Quantity = 0, MaxQuantity = 4
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                // Translations carry an ItemId but no Id of their own, unlike the
                                // other records built here. The en-US entry comes first, then
                                // de-DE.
                                ItemId = demoEntityIDs["item1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Cutting tool for turning"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["item1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Schneidwerkzeug zum Drehen"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["item1"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.202423221_d50_0_0_tl04_00",
                            Path = "Demo.Stock.Document119327.202423221_d50_0_0_tl04_00.jpg",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.item1)
                    };
                // "item2" allows the device stock to drop to 0, has an order point of 0 and a
                // maximum of 2.
                case "item2":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["item2"], DeviceId = demoEntityIDs["device1"],
                            MinQuantity = 0, MaxQuantity = 2, OrderPoint = 0, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // Starts with 1 at preferred "01-01-03" and 0 at reserved
                                // "01-02-01", each location capped at 4.
                                Id = DemoID,
                                ItemId = demoEntityIDs["item2"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-01-03", Quantity = 1, MaxQuantity = 4
                            },
                            new ItemLocationAssignment()
                            {
                                Id = DemoID,
                                ItemId = demoEntityIDs["item2"], Rule = LocationAssignmentRule.Reserved,
                                LocationId = "01-02-01", Quantity = 0, MaxQuantity = 4
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                // Same two cultures and order as every other item, so each item
                                // ends up with exactly two translations.
                                ItemId = demoEntityIDs["item2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Adaptor for turning tool"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["item2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Reduzieradapter"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["item2"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.202424580_d50_0_0_tl04_00",
                            Path = "Demo.Stock.Document119336.202424580_d50_0_0_tl04_00.jpg",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.item2)
                    };
                // "spare1" sets no MinQuantity, which leaves the property at its default. It has a
                // maximum of 20 and an order point of 10.
                case "spare1":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["spare1"], DeviceId = demoEntityIDs["device1"],
                            MaxQuantity = 20, OrderPoint = 10, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // A single preferred location "01-03-01" holds 20 of at most 30,
                                // so the starting stock already equals the device maximum of 20.
                                Id = DemoID,
                                ItemId = demoEntityIDs["spare1"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-03-01", Quantity = 20, MaxQuantity = 30
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["spare1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Service tool for turning"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["spare1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Ersatzteil"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["spare1"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.140056",
                            Path = "Demo.Stock.Document119330.140056.jpg",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.spare1)
                    };
                // "spare2" also leaves MinQuantity unset. It caps at 100 on the device with an
                // order point of 30.
                case "spare2":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["spare2"], DeviceId = demoEntityIDs["device1"],
                            MaxQuantity = 100, OrderPoint = 30, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // MaxQuantity null sets no cap for this location, the only null
                                // cap among the demo locations. It starts with 40, above the order
                                // point of 30.
                                Id = DemoID,
                                ItemId = demoEntityIDs["spare2"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-03-02", Quantity = 40, MaxQuantity = null
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["spare2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Washer for insert"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["spare2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Zwischenlage"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["spare2"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.131266",
                            Path = "Demo.Stock.Document119334.131266.jpg",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.spare2)
                    };
                // "insert1" caps at 100 on the device with an order point of 45.
                case "insert1":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["insert1"], DeviceId = demoEntityIDs["device1"],
                            MaxQuantity = 100, OrderPoint = 45, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // The location starts full at 50 of 50. With PackageQuantity 10
                                // that is five packages, and it sits above the order point of 45.
                                Id = DemoID,
                                ItemId = demoEntityIDs["insert1"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-02-02", Quantity = 50, MaxQuantity = 50
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                // "insert1" and "insert2" share both description texts, as they
                                // share category and GTC classification.
                                ItemId = demoEntityIDs["insert1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Insert for turning"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["insert1"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Schneidplatte zum Drehen"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["insert1"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.202425132_d50_0_0_tl04_00",
                            Path = "Demo.Stock.Document119351.202425132_d50_0_0_tl04_00.jpg",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.insert1)
                    };
                // "insert2", which names "insert1" as its alternative, caps at 50 on the device
                // with an order point of 10.
                case "insert2":
                    return new InternalDemoItem()
                    {
                        DeviceAssignment = new ItemDeviceAssignment()
                        {
                            Id = DemoID, ItemId = demoEntityIDs["insert2"], DeviceId = demoEntityIDs["device1"],
                            MaxQuantity = 50, OrderPoint = 10, IsConsignment = false
                        },
                        LocationAssignments = new[]
                        {
                            new ItemLocationAssignment()
                            {
                                // Starts empty at "01-02-03" with a cap of 50, so its stock of 0
                                // is already below the order point of 10.
                                Id = DemoID,
                                ItemId = demoEntityIDs["insert2"], Rule = LocationAssignmentRule.Preferred,
                                LocationId = "01-02-03", Quantity = 0, MaxQuantity = 50
                            }
                        },
                        Translations = new[]
                        {
                            new ItemTranslation()
                            {
                                // The translation texts match those of "insert1"; only the ItemId
                                // differs.
                                ItemId = demoEntityIDs["insert2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "en-US",
                                    Translation = "Insert for turning"
                                }
                            },
                            new ItemTranslation()
                            {
                                ItemId = demoEntityIDs["insert2"],
                                TranslationEntry = new TranslationEntry()
                                {
                                    CultureCode = "de-DE",
                                    Translation = "Schneidplatte zum Drehen"
                                }
                            },
                        },
                        Document = new Document()
                        {
                            Id = DemoID,
                            ItemId = demoEntityIDs["insert2"],
                            DocumentType = DocumentType.Image,
                            ReferenceType = ReferenceType.TransactionItem,
                            Name = "Demo.Stock.Document119388.Image",
                            Path = "Demo.Stock.Document119388.Image.png",
                            ShowOnSfi = false
                        },
                        DocumentStream = new MemoryStream(DemoResources.insert2)
                    };
                // Any other id, including null, throws a plain Exception that names it.
                // Concatenating a null gives an empty string, so the message then ends in ''.
                default:
                    throw new Exception("Invalid demo item external Id '" + externalId + "'");
            }
        }
    }
}
