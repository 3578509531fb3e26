namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Creates the tables, indexes and foreign keys that Down drops. The tables still mapped take
        /// the columns of their maps, as do CostAllocationUnit and dbo.DailyUseSerializedItemInstance
        /// (later renamed to CostAllocationInstance and moved to Stock); the ACL tables that later
        /// migrations dropped take the columns those migrations' Down recreates. PickInternalId, the
        /// key Down drops on PickCostAllocation and no map holds any more, is added as on
        /// ReturnCostAllocation. Pick and PickCostAllocation keep the InternalId keys and the integer
        /// PickId that RemovedInternalIdsFromPicks_ChangedToBusiness later replaced.
        /// </summary>
        public override void Up()
        {
            this.CreateTable(
                "Stock.Device",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Description = c.String(maxLength: 400),
                        PhysicalLocation = c.String(maxLength: 400),
                        ContactPerson = c.String(maxLength: 400),
                        DeviceAdministrator = c.String(maxLength: 50),
                        IsCloud = c.Boolean(nullable: false),
                        StockId = c.String(nullable: false, maxLength: 50),
                        StockInternalId = c.Int(nullable: false),
                        CostAllocationSetInternalId = c.Int(),
                        CostAllocationSetId = c.String(maxLength: 50),
                        OverrideStockCostAllocationSet = c.Boolean(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Device_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Device_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.DeviceAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        InternalDeviceId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemDeviceAssignment",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        MinQuantity = c.Int(),
                        MaxQuantity = c.Int(nullable: false),
                        OrderPoint = c.Int(nullable: false),
                        IsConsignment = c.Boolean(nullable: false),
                        OrderDirectlyToSatellite = c.Boolean(nullable: false),
                        ServiceAddonInformation = c.String(maxLength: 400),
                        ItemId = c.String(maxLength: 50),
                        ItemInternalId = c.Int(nullable: false),
                        DeviceId = c.String(maxLength: 50),
                        DeviceInternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemDeviceAssignmentAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalItemDeviceAssignmentId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Item",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        Name = c.String(nullable: false, maxLength: 100),
                        ExternalId = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Status = c.Long(nullable: false),
                        CatalogId = c.String(maxLength: 50),
                        Source = c.Int(),
                        Classification = c.Int(nullable: false),
                        CategoryInternalId = c.Int(),
                        CategoryId = c.String(maxLength: 50),
                        GtcClassification = c.String(maxLength: 50),
                        PackageQuantity = c.Int(),
                        IsQuoted = c.Boolean(nullable: false),
                        CriticalLevel = c.Int(),
                        IsSerialized = c.Boolean(nullable: false),
                        AlternativeItemInternalId = c.Int(),
                        AlternativeItemId = c.String(maxLength: 50),
                        VendorId = c.String(maxLength: 50),
                        VendorName = c.String(maxLength: 100),
                        VendorExternalId = c.String(maxLength: 100),
                        VendorOrderCode = c.String(maxLength: 50),
                        VendorBarCode = c.String(maxLength: 50),
                        VendorPricePerPiece = c.Decimal(precision: 18, scale: 2),
                        VendorGrossPricePerPiece = c.Decimal(precision: 36, scale: 18),
                        VendorPurchasePackageQuantity = c.Int(),
                        VendorPackageDimensionX = c.Int(),
                        VendorPackageDimensionY = c.Int(),
                        VendorPackageDimensionZ = c.Int(),
                        VendorLeadTime = c.Int(),
                        VendorLeadTimeUnits = c.Int(),
                        ManufacturerId = c.String(maxLength: 50),
                        ManufacturerName = c.String(maxLength: 100),
                        ManufacturerExternalId = c.String(maxLength: 100),
                        ManufacturerOrderCode = c.String(maxLength: 50),
                        HasServiceCalibration = c.Boolean(nullable: false),
                        IsAssembly = c.Boolean(nullable: false),
                        UsageCost = c.Decimal(precision: 18, scale: 2),
                        UsageCostStructure = c.Int(),
                        TimePeriodValue = c.Int(),
                        TimePeriodUnits = c.Int(),
                        HasLoanTime = c.Boolean(nullable: false),
                        MaxAllowedLoanTime = c.Int(),
                        MaxAllowedLoanTimeUnits = c.Int(),
                        AutoScrapLoanTime = c.Int(),
                        AutoScrapLoanTimeUnits = c.Int(),
                        PurchaseUnitRatio = c.Int(),
                        DispenseUnitRatio = c.Int(),
                        PurchaseUnit = c.Int(),
                        DispenseUnit = c.Int(nullable: false),
                        CustomField1 = c.String(maxLength: 400),
                        CustomField2 = c.String(maxLength: 400),
                        CustomField3 = c.String(maxLength: 400),
                        GLAccount = c.String(maxLength: 50),
                        StandardCost = c.Decimal(precision: 18, scale: 2),
                        HasSpecialHandling = c.Boolean(nullable: false),
                        HasReturnDuringPick = c.Boolean(nullable: false),
                        HasLotNumbersTracking = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Item_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Item_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        InternalItemId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemCategory",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        ParentInternalId = c.Int(),
                        ParentId = c.String(maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemCategory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemCategory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Document",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        DocumentType = c.Int(nullable: false),
                        ReferenceType = c.Int(nullable: false),
                        Path = c.String(maxLength: 400),
                        ShowOnSfi = c.Boolean(nullable: false),
                        CatalogId = c.String(maxLength: 50),
                        ItemId = c.String(),
                        ItemInternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Document_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Document_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemLocationAssignment",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Quantity = c.Int(nullable: false),
                        MaxQuantity = c.Int(),
                        Rule = c.Int(nullable: false),
                        ItemId = c.String(maxLength: 50),
                        ItemInternalId = c.Int(nullable: false),
                        LocationId = c.String(maxLength: 50),
                        LocationInternalId = c.Int(nullable: false),
                        LastInventory = c.DateTimeOffset(precision: 7),
                        LastRestock = c.DateTimeOffset(precision: 7),
                        ChangeReason = c.Int(),
                        LotNumber = c.String(maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemLocationAssignmentAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalItemLocationAssignmentId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StockLocation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        Name = c.String(maxLength: 150),
                        HandlingRecycle = c.Boolean(nullable: false),
                        X = c.Int(),
                        Y = c.Int(),
                        Z = c.Int(),
                        DimensionX = c.Int(),
                        DimensionY = c.Int(),
                        DimensionZ = c.Int(),
                        StorageDeviceId = c.String(maxLength: 50),
                        StorageDeviceInternalId = c.Int(nullable: false),
                        StorageModuleId = c.String(maxLength: 50),
                        Status = c.Int(nullable: false),
                        IsThrough = c.Boolean(nullable: false),
                        CreationType = c.Int(),
                        ScaleX = c.Double(),
                        ScaleY = c.Double(),
                        OffsetX = c.Int(),
                        OffsetY = c.Int(),
                        StorageModuleInternalId = c.Int(),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StockLocationAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalStockLocationId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocationAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocationAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.SerializedItemInstance",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        SerialNumber = c.String(nullable: false, maxLength: 50),
                        InstanceStatus = c.Int(nullable: false),
                        DueDate = c.DateTimeOffset(precision: 7),
                        AutoScrapDate = c.DateTimeOffset(precision: 7),
                        TargetServiceDate = c.DateTimeOffset(precision: 7),
                        LastService = c.DateTimeOffset(precision: 7),
                        LastCalibration = c.DateTimeOffset(precision: 7),
                        TimeFirstUse = c.DateTimeOffset(precision: 7),
                        LastPick = c.DateTimeOffset(precision: 7),
                        NumberOfTimesUsed = c.Int(),
                        PickedSeconds = c.Long(),
                        ToolLifeConsumed = c.Int(),
                        IsLocked = c.Boolean(nullable: false),
                        IsPickedForService = c.Boolean(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        ItemInternalId = c.Int(nullable: false),
                        StockLocationId = c.String(maxLength: 50),
                        StockLocationInternalId = c.Int(),
                        LotNumber = c.String(maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SerializedItemInstance_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StorageDevice",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Status = c.Int(nullable: false),
                        CommunicationPort = c.Int(),
                        IPAddress = c.String(maxLength: 30),
                        SerialNumber = c.String(maxLength: 50),
                        BoxNumber = c.Int(),
                        CabinetType = c.Int(),
                        OpeningAddress = c.String(maxLength: 50),
                        TrayWidth = c.Int(),
                        TrayHeight = c.Int(),
                        DeviceType = c.Int(nullable: false),
                        Manufacturer = c.String(maxLength: 50),
                        FirstDimensionFrom = c.String(maxLength: 10),
                        FirstDimensionTo = c.String(maxLength: 10),
                        SecondDimensionFrom = c.String(maxLength: 10),
                        SecondDimensionTo = c.String(maxLength: 10),
                        ThirdDimensionFrom = c.String(maxLength: 10),
                        ThirdDimensionTo = c.String(maxLength: 10),
                        DefaultStockLocationDimensionX = c.Int(),
                        DefaultStockLocationDimensionY = c.Int(),
                        DefaultStockLocationDimensionZ = c.Int(),
                        DeviceId = c.String(maxLength: 50),
                        DeviceInternalId = c.Int(nullable: false),
                        Capabilities = c.Long(nullable: false),
                        TrayGridSize = c.Int(),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDevice_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDevice_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StorageDeviceAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        StorageDeviceId = c.String(nullable: false, maxLength: 50),
                        InternalStorageDeviceId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StorageModule",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        Name = c.String(nullable: false, maxLength: 100),
                        Description = c.String(maxLength: 1000),
                        Address = c.String(nullable: false, maxLength: 12),
                        Order = c.Int(nullable: false),
                        FirstDimensionFrom = c.String(maxLength: 10),
                        FirstDimensionTo = c.String(maxLength: 10),
                        SecondDimensionFrom = c.String(maxLength: 10),
                        SecondDimensionTo = c.String(maxLength: 10),
                        DefaultStockLocationDimensionX = c.Int(),
                        DefaultStockLocationDimensionY = c.Int(),
                        DefaultStockLocationDimensionZ = c.Int(),
                        IsControlled = c.Boolean(nullable: false),
                        StorageDeviceId = c.String(nullable: false, maxLength: 50),
                        StorageDeviceInternalId = c.Int(nullable: false),
                        ConnectedModuleId = c.String(maxLength: 50),
                        ConnectedModuleInternalId = c.Int(),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageModule_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageModule_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.SparePartRelation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        ItemInternalId = c.Int(nullable: false),
                        SparePartId = c.String(nullable: false, maxLength: 50),
                        SparePartInternalId = c.Int(nullable: false),
                        Quantity = c.Int(nullable: false),
                        Positions = c.String(nullable: false, maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SparePartRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SparePartRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ServiceCalibration",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Type = c.Int(),
                        ServiceVendorId = c.String(maxLength: 50),
                        TimeIntervalWeeks = c.Int(),
                        TimeIntervalDays = c.Int(),
                        TimeIntervalHours = c.Int(),
                        DueDate = c.DateTimeOffset(precision: 7),
                        LeadTimeValue = c.Int(),
                        LeadTimeUnits = c.Int(),
                        TimeAfterFirstUse = c.Int(),
                        TimeAfterFirstUseUnits = c.Int(),
                        NumberOfTimesUsed = c.Int(),
                        TimePickedWeeks = c.Int(),
                        TimePickedDays = c.Int(),
                        TimePickedHours = c.Int(),
                        Price = c.Decimal(precision: 18, scale: 2),
                        Code = c.String(maxLength: 50),
                        MinQuantityForService = c.Int(),
                        ToolLifeValue = c.Int(),
                        ToolLifeUnit = c.Int(),
                        RestockFromServiceAs = c.Int(),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        ItemInternalId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ServiceCalibration_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ServiceCalibration_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemTranslation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemInternalId = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        TranslationEntryInternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.DeviceInformation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        DeviceId = c.String(maxLength: 50),
                        Status = c.Int(nullable: false),
                        OperatingSystem = c.String(maxLength: 100),
                        HardwareInfo = c.String(maxLength: 400),
                        Proxy = c.String(maxLength: 50),
                        MacAddress = c.String(maxLength: 50),
                        ApplicationVersion = c.String(maxLength: 50),
                        LastSynchronizedOn = c.DateTimeOffset(precision: 7),
                        LatestLastSynchronizedOn = c.DateTimeOffset(precision: 7),
                        SfiChangesLastSynchronizedOn = c.DateTimeOffset(precision: 7),
                        ApChangesLastSynchronizedOn = c.DateTimeOffset(precision: 7),
                        IsSynchronizationInProgress = c.Boolean(nullable: false),
                        RemoteControlInformation = c.String(maxLength: 100),
                        RemoteControlInformationStatus = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        DeviceInternalId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceInformation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceInformation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.DeviceSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        DeviceId = c.String(),
                        SynchronizationPeriodInMilliseconds = c.Int(nullable: false),
                        ShouldAutoUpdate = c.Boolean(nullable: false),
                        AutoUpdateAtHours = c.Int(),
                        AutoUpdateAtMinutes = c.Int(),
                        CanUseMouse = c.Boolean(nullable: false),
                        CanUseKeyboard = c.Boolean(nullable: false),
                        AuthenticationType = c.Int(nullable: false),
                        IsUserNameHidden = c.Boolean(nullable: false),
                        IsEmptyPasswordAllowed = c.Boolean(nullable: false),
                        ShouldAutoLogout = c.Boolean(),
                        TimeForLogout = c.Int(),
                        Language = c.String(maxLength: 10),
                        PickingFlow = c.Int(nullable: false),
                        AreLoanItemsShown = c.Boolean(nullable: false),
                        ArePricesShown = c.Boolean(nullable: false),
                        ArePicturesShown = c.Boolean(nullable: false),
                        IsNewsFeedShown = c.Boolean(),
                        IsQuantityChangeAllowed = c.Boolean(nullable: false),
                        ShouldQuantityBeVerified = c.Boolean(nullable: false),
                        ShowOccupiedLocationsDuringAssign = c.Boolean(nullable: false),
                        PickQuantityType = c.Int(nullable: false),
                        DefaultPickQuantity = c.Int(nullable: false),
                        RestockSortType = c.Int(nullable: false),
                        DefaultItemView = c.Int(nullable: false),
                        ShowPriceAs = c.Int(nullable: false),
                        ShouldShowCategoryFilter = c.Boolean(nullable: false),
                        SynchronizationType = c.Int(nullable: false),
                        AllowReturnForOtherDevices = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        DeviceInternalId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Stock",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        CentralId = c.String(maxLength: 50),
                        CentralStockInternalId = c.Int(),
                        Description = c.String(maxLength: 4000),
                        CustomField1 = c.String(maxLength: 400),
                        CustomField2 = c.String(maxLength: 400),
                        CustomField3 = c.String(maxLength: 400),
                        Street = c.String(maxLength: 100),
                        StreetNumber = c.String(maxLength: 50),
                        PostalCode = c.String(maxLength: 50),
                        City = c.String(maxLength: 100),
                        CountryCode = c.String(maxLength: 2),
                        RegionCode = c.String(maxLength: 50),
                        CostAllocationSetInternalId = c.Int(),
                        CostAllocationSetId = c.String(maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Stock_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Stock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.StockAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        StockId = c.String(nullable: false, maxLength: 50),
                        InternalStockId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemActionList",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemActionListId = c.String(maxLength: 50),
                        Type = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        VendorName = c.String(maxLength: 100),
                        StockName = c.String(nullable: false, maxLength: 100),
                        DeviceName = c.String(maxLength: 100),
                        VendorId = c.String(maxLength: 50),
                        StockId = c.String(nullable: false, maxLength: 50),
                        DeviceId = c.String(maxLength: 50),
                        Reference = c.String(maxLength: 400),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionList_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemActionListAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemActionListId = c.String(nullable: false, maxLength: 150),
                        InternalItemActionListId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionListAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionListAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemAction",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemActionListId = c.String(nullable: false, maxLength: 50),
                        ItemActionListInternalId = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        DeviceId = c.String(maxLength: 50),
                        DeviceName = c.String(maxLength: 100),
                        SerialNumber = c.String(maxLength: 50),
                        TotalQuantity = c.Int(nullable: false),
                        AvailableQuantity = c.Int(),
                        ReceivedQuantity = c.Int(),
                        NotReceivedQuantity = c.Int(),
                        RestockedQuantity = c.Int(),
                        TotalPrice = c.Decimal(precision: 36, scale: 18),
                        PurchaseTotalPrice = c.Decimal(precision: 36, scale: 18),
                        PurchaseTotalGrossPrice = c.Decimal(precision: 36, scale: 18),
                        LineReference = c.String(maxLength: 400),
                        LineNumber = c.Int(),
                        PurchaseUnitRatio = c.Int(),
                        DispenseUnitRatio = c.Int(),
                        PurchaseUnit = c.Int(),
                        DispenseUnit = c.Int(nullable: false),
                        Rule = c.Int(),
                        RequestedDeliveryDate = c.DateTimeOffset(precision: 7),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemImage",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        MimeType = c.String(nullable: false, maxLength: 50),
                        Content = c.Binary(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemImage_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.DailyUseItemDeviceAssignment",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        MinQuantity = c.Int(),
                        MaxQuantity = c.Int(nullable: false),
                        OrderPoint = c.Int(nullable: false),
                        IsConsignment = c.Boolean(nullable: false),
                        OrderDirectlyToSatellite = c.Boolean(nullable: false),
                        ServiceAddonInformation = c.String(maxLength: 400),
                        ItemId = c.String(maxLength: 50),
                        DeviceId = c.String(maxLength: 50),
                        PendingSynchronization = c.Boolean(nullable: false),
                        LinkedEntityVersion = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.DailyUseItemLocationAssignment",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Quantity = c.Int(nullable: false),
                        MaxQuantity = c.Int(),
                        Rule = c.Int(nullable: false),
                        ItemId = c.String(maxLength: 50),
                        LocationId = c.String(maxLength: 50),
                        LastInventory = c.DateTimeOffset(precision: 7),
                        LastRestock = c.DateTimeOffset(precision: 7),
                        ChangeReason = c.Int(),
                        LotNumber = c.String(maxLength: 50),
                        PendingSynchronization = c.Boolean(nullable: false),
                        LinkedEntityVersion = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "dbo.DailyUseSerializedItemInstance",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        SerialNumber = c.String(nullable: false, maxLength: 50),
                        InstanceStatus = c.Int(nullable: false),
                        DueDate = c.DateTimeOffset(precision: 7),
                        AutoScrapDate = c.DateTimeOffset(precision: 7),
                        TargetServiceDate = c.DateTimeOffset(precision: 7),
                        LastService = c.DateTimeOffset(precision: 7),
                        LastCalibration = c.DateTimeOffset(precision: 7),
                        LastPick = c.DateTimeOffset(precision: 7),
                        TimeFirstUse = c.DateTimeOffset(precision: 7),
                        NumberOfTimesUsed = c.Int(),
                        PickedSeconds = c.Long(),
                        ToolLifeConsumed = c.Int(),
                        IsLocked = c.Boolean(nullable: false),
                        IsPickedForService = c.Boolean(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        StockLocationId = c.String(maxLength: 50),
                        LotNumber = c.String(maxLength: 50),
                        LinkedEntityVersion = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseSerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemLocationQuantity",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemLocationAssignmentInternalId = c.Int(nullable: false),
                        ItemLocationAssignmentId = c.String(),
                        Quantity = c.Int(nullable: false),
                        LastInventory = c.DateTimeOffset(precision: 7),
                        LastRestock = c.DateTimeOffset(precision: 7),
                        ChangeReason = c.Int(nullable: false),
                        LinkedEntityVersion = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ItemActionQuantity",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        SerialNumber = c.String(maxLength: 100),
                        TotalQuantity = c.Int(),
                        RestockedQuantity = c.Int(),
                        AvailableQuantity = c.Int(),
                        ReceivedQuantity = c.Int(),
                        NotReceivedQuantity = c.Int(),
                        TotalPrice = c.Decimal(precision: 36, scale: 18),
                        PurchaseTotalPrice = c.Decimal(precision: 36, scale: 18),
                        PurchaseTotalGrossPrice = c.Decimal(precision: 36, scale: 18),
                        ItemActionId = c.String(nullable: false, maxLength: 50),
                        PendingSynchronization = c.Boolean(nullable: false),
                        LinkedEntityVersion = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionQuantity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Pick",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Id = c.String(nullable: false, maxLength: 50),
                        ReturnedQuantity = c.Int(nullable: false),
                        ItemState = c.Int(),
                        AsSparePart = c.Boolean(nullable: false),
                        AsSinglePick = c.Boolean(),
                        TransactionId = c.String(maxLength: 50),
                        PickListId = c.String(),
                        PickListInternalId = c.Int(),
                        LotNumber = c.String(maxLength: 50),
                        CreatedIn = c.Int(),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        SerialNumber = c.String(maxLength: 50),
                        StockLocationId = c.String(maxLength: 50),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        UserName = c.String(maxLength: 100),
                        UserGroupName = c.String(),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Pick_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Pick_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.PickCostAllocation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Id = c.String(nullable: false, maxLength: 50),
                        PickId = c.Int(nullable: false),
                        Order = c.Byte(nullable: false),
                        LevelId = c.String(nullable: false, maxLength: 50),
                        LevelName = c.String(nullable: false, maxLength: 100),
                        IsPhysical = c.Boolean(nullable: false),
                        DefinitionId = c.String(maxLength: 50),
                        DefinitionValue = c.String(maxLength: 100),
                        Value = c.String(maxLength: 400),
                        CostCarrier = c.String(maxLength: 400),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        PickInternalId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Return",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        LotNumber = c.String(maxLength: 50),
                        ItemId = c.String(nullable: false, maxLength: 50),
                        SerialNumber = c.String(maxLength: 50),
                        StockLocationId = c.String(maxLength: 50),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        UserName = c.String(maxLength: 100),
                        UserGroupName = c.String(),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Return_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Return_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ReturnCostAllocation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ReturnId = c.String(nullable: false, maxLength: 50),
                        ReturnInternalId = c.Int(nullable: false),
                        Order = c.Byte(nullable: false),
                        LevelId = c.String(nullable: false, maxLength: 50),
                        LevelName = c.String(nullable: false, maxLength: 100),
                        IsPhysical = c.Boolean(nullable: false),
                        DefinitionId = c.String(maxLength: 50),
                        DefinitionValue = c.String(maxLength: 100),
                        Value = c.String(maxLength: 400),
                        CostCarrier = c.String(maxLength: 400),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ReturnCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ReturnCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Inventory",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        UserName = c.String(),
                        InternalDeviceId = c.Int(nullable: false),
                        ItemLocationAssignmentId = c.String(nullable: false, maxLength: 50),
                        ExpectedQuantity = c.Int(nullable: false),
                        TransactionId = c.String(maxLength: 50),
                        Type = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Inventory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Inventory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.InventoryItemAssignment",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemLocationAssignmentId = c.String(nullable: false, maxLength: 50),
                        InventoryId = c.String(),
                        LotNumber = c.String(maxLength: 50),
                        Reason = c.String(maxLength: 400),
                        RealQuantity = c.Int(),
                        SerialNumber = c.String(maxLength: 4000),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        InternalInventoryId = c.Int(nullable: false),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_InventoryItemAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_InventoryItemAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.EntityPermission",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Permissions = c.Int(nullable: false),
                        EntityType = c.String(nullable: false, maxLength: 100),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityPermission_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityPermission_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ShopFloorPrivileges",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CanAssignItems = c.Boolean(nullable: false),
                        CanConfirmPickReturnQuantity = c.Boolean(nullable: false),
                        CanExitApplication = c.Boolean(nullable: false),
                        CanPerformInventory = c.Boolean(nullable: false),
                        CanPerformInventoryDuringRestock = c.Boolean(nullable: false),
                        CanRestockWithoutOrder = c.Boolean(nullable: false),
                        CanSeePrice = c.Boolean(nullable: false),
                        CanOverridePickRules = c.Boolean(nullable: false),
                        CanOverrideCaRules = c.Boolean(nullable: false),
                        CanReturnAsUsed = c.Boolean(nullable: false),
                        CanReturnAsNotUsed = c.Boolean(nullable: false),
                        CanReturnForService = c.Boolean(nullable: false),
                        CanReturnAsScrap = c.Boolean(nullable: false),
                        CanReturnForRecycle = c.Boolean(nullable: false),
                        CanRestock = c.Boolean(nullable: false),
                        CanUpdateSfiApplication = c.Boolean(nullable: false),
                        CanPickItems = c.Boolean(nullable: false),
                        CanPickFromPredefinedPickLists = c.Boolean(nullable: false),
                        CanSetupLocations = c.Boolean(nullable: false),
                        CanChangeQuantityDuringPick = c.Boolean(nullable: false),
                        CanCancelPick = c.Boolean(nullable: false),
                        CanPickPhaseInItems = c.Boolean(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShopFloorPrivileges_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShopFloorPrivileges_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationLevel",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        LevelTypeInternalId = c.Int(nullable: false),
                        LevelTypeId = c.String(nullable: false, maxLength: 50),
                        SetInternalId = c.Int(),
                        SetId = c.String(),
                        Order = c.Int(),
                        IsPhysical = c.Boolean(nullable: false),
                        IsRequired = c.Boolean(nullable: false),
                        IsValidated = c.Boolean(nullable: false),
                        MinLength = c.Int(),
                        MaxLength = c.Int(),
                        Type = c.Int(nullable: false),
                        AllowedValuesInternal = c.String(),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevel_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevel_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationLevelAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        LevelId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        CostAllocId = c.Int(nullable: false),
                        LevelInternalId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        IsDefault = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevelAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevelAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationDefinition",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Value = c.String(nullable: false, maxLength: 100),
                        IsActive = c.Boolean(nullable: false),
                        CostCarrier = c.String(maxLength: 400),
                        InternalLevelId = c.Int(nullable: false),
                        LevelId = c.String(nullable: false, maxLength: 50),
                        AllowCustomValue = c.Boolean(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinition_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinition_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationDefinitionAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        DefinitionId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        Level = c.Int(nullable: false),
                        DefinitionInternalId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        CostAllocId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinitionAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinitionAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationUnit",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        InternalParentId = c.Int(),
                        ParentId = c.String(maxLength: 50),
                        InternalDefintionId = c.Int(nullable: false),
                        DefinitionId = c.String(nullable: false, maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnit_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnit_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationUnitAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        InstanceId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        DefinitionId = c.Int(nullable: false),
                        UnitInternalId = c.Int(nullable: false),
                        PriceArticleNo = c.String(nullable: false, maxLength: 150),
                        UnitId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnitAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnitAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.CostAllocationStructure",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Level0Id = c.String(nullable: false, maxLength: 50),
                        Definition0Id = c.String(maxLength: 50),
                        Level1Id = c.String(maxLength: 50),
                        Definition1Id = c.String(maxLength: 50),
                        Level2Id = c.String(maxLength: 50),
                        Definition2Id = c.String(maxLength: 50),
                        Level3Id = c.String(maxLength: 50),
                        Definition3Id = c.String(maxLength: 50),
                        Level4Id = c.String(maxLength: 50),
                        Definition4Id = c.String(maxLength: 50),
                        Level5Id = c.String(maxLength: 50),
                        Definition5Id = c.String(maxLength: 50),
                        Level6Id = c.String(maxLength: 50),
                        Definition6Id = c.String(maxLength: 50),
                        Level7Id = c.String(maxLength: 50),
                        Definition7Id = c.String(maxLength: 50),
                        Name = c.String(maxLength: 100),
                        AclType = c.Int(nullable: false),
                        ItemId = c.String(maxLength: 50),
                        SetId = c.String(maxLength: 50),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationStructure_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationStructure_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.EntityThumbnail",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        EntityId = c.String(nullable: false, maxLength: 50),
                        EntityType = c.String(nullable: false, maxLength: 50),
                        MimeType = c.String(nullable: false, maxLength: 50),
                        Content = c.Binary(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityThumbnail_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityThumbnail_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.ShiftQuantityRestriction",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        From = c.DateTime(nullable: false),
                        To = c.DateTime(nullable: false),
                        ItemId = c.String(),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        NumberOfPieces = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShiftQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShiftQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.TimePeriodQuantityRestriction",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        TimePeriodInTicks = c.Long(nullable: false),
                        ItemId = c.String(),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        NumberOfPieces = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_TimePeriodQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_TimePeriodQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.PickQuantityRestriction",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemId = c.String(),
                        Name = c.String(nullable: false, maxLength: 100),
                        Type = c.Int(nullable: false),
                        NumberOfPieces = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 150),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.TranslationEntry",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CultureCode = c.String(maxLength: 16),
                        Translation = c.String(maxLength: 400),
                        Version = c.Int(nullable: false),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.SettingsView",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        IsTransferAllowed = c.Boolean(nullable: false),
                        AreDurableItemsAllowed = c.Boolean(nullable: false),
                        AreCustomOrdersAllowed = c.Boolean(nullable: false),
                        AreItemNotificationsEnabled = c.Boolean(nullable: false),
                        IsServiceEnabled = c.Boolean(nullable: false),
                        AreAssembliesAllowed = c.Boolean(nullable: false),
                        IsToolLifeEnabled = c.Boolean(nullable: false),
                        Currency = c.String(maxLength: 50),
                        CurrencyPosition = c.String(maxLength: 100),
                        DateTimeFormat = c.String(maxLength: 100),
                        DecimalSeparator = c.String(maxLength: 50),
                        DigitGroupingSeparator = c.String(maxLength: 50),
                        TimeZone = c.String(maxLength: 50),
                        TimeZoneInfo = c.String(maxLength: 100),
                        TimeZoneDaylightAdjust = c.Boolean(nullable: false),
                        Language = c.String(maxLength: 50),
                        NewsFeedAddress = c.String(maxLength: 400),
                        IsNewsFeedShowOnAdminPortal = c.Boolean(nullable: false),
                        AreConsignmentsAllowed = c.Boolean(nullable: false),
                        CompanyName = c.String(maxLength: 100),
                        CloudDeviceShowNewsfeed = c.Boolean(nullable: false),
                        CloudDeviceAutoLogout = c.Boolean(nullable: false),
                        CloudDeviceInactivityLogoutTime = c.Int(nullable: false),
                        IsItemMoveAllowed = c.Boolean(nullable: false),
                        ItemIdentification = c.String(maxLength: 100),
                        TimePeriodForMostRecentPicks = c.Int(nullable: false),
                        TimePeriodForReturnConsumableItems = c.Int(nullable: false),
                        ShouldCommentAfterPick = c.Boolean(nullable: false),
                        ShouldCommentsAfterReturn = c.Boolean(nullable: false),
                        ShouldCommentAfterRestock = c.Boolean(nullable: false),
                        IsRecycleActivated = c.Boolean(nullable: false),
                        WeightToTriggerANotification = c.Decimal(nullable: false, precision: 18, scale: 2),
                        MailAddressesToSendNotification = c.String(maxLength: 4000),
                        UseCostAllocation = c.Boolean(nullable: false),
                        SelectAllItemsInPickList = c.Boolean(nullable: false),
                        CheckIfDurableItemIsAlreadyPicked = c.Boolean(nullable: false),
                        DailyUseItemIdentificationField1 = c.String(maxLength: 100),
                        DailyUseItemIdentificationField1ShowLabel = c.Boolean(nullable: false),
                        DailyUseItemIdentificationField2 = c.String(maxLength: 100),
                        DailyUseItemIdentificationField2ShowLabel = c.Boolean(nullable: false),
                        DailyUseItemIdentificationField3 = c.String(maxLength: 100),
                        DailyUseItemIdentificationField3ShowLabel = c.Boolean(nullable: false),
                        ShowCustomFieldsOnItemDetail = c.Boolean(nullable: false),
                        EnablePredefinedPickLists = c.Boolean(nullable: false),
                        ShowCartSummary = c.Boolean(nullable: false),
                        ClientLogsPostInterval = c.Int(nullable: false),
                        CustomizableFieldsInternal = c.String(maxLength: 4000),
                        IsReasonCodeForScrapMandatory = c.Boolean(nullable: false),
                        ReasonCodeForScrapInternal = c.String(maxLength: 4000),
                        IsReasonCodeForRecycleMandatory = c.Boolean(nullable: false),
                        ReasonCodeForRecycleInternal = c.String(maxLength: 4000),
                        IsWithPriceMandatory = c.Boolean(nullable: false),
                        ShouldConfirmQuantityAfterRestock = c.Boolean(nullable: false),
                        ShouldConfirmQuantityAfterPick = c.Boolean(nullable: false),
                        ShouldConfirmQuantityAfterReturn = c.Boolean(nullable: false),
                        IsInventorySendAutomaticallyWhenFinished = c.Boolean(nullable: false),
                        IsMandatoryReasonCodeForDiscrepancy = c.Boolean(nullable: false),
                        InventoryReceiversInternal = c.String(maxLength: 4000),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.Event",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        Type = c.String(nullable: false, maxLength: 100),
                        Data = c.Binary(nullable: false),
                        CreatedOn = c.DateTimeOffset(precision: 7),
                        SynchronizedOn = c.DateTimeOffset(precision: 7),
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateTable(
                "Stock.VendorSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        VendorId = c.String(nullable: false, maxLength: 100),
                        IsRestockWithoutOrderAllowed = c.Boolean(nullable: false),
                        AllowOverstockOfNonQuotedItems = c.Boolean(nullable: false),
                        IsInternal = c.Boolean(nullable: false),
                        Currency = c.String(),
                        CurrencyRationFrom = c.Decimal(precision: 36, scale: 18),
                        CurrencyRationTo = c.Decimal(precision: 36, scale: 18),
                        CurrencyPosition = c.Int(),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_VendorSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_VendorSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            this.CreateIndex("Stock.Device", "StockInternalId");
            this.CreateIndex("Stock.DeviceAcl", "InternalDeviceId");
            this.CreateIndex("Stock.ItemDeviceAssignment", "ItemInternalId");
            this.CreateIndex("Stock.ItemDeviceAssignment", "DeviceInternalId");
            this.CreateIndex("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId");
            this.CreateIndex("Stock.Item", "CategoryInternalId");
            this.CreateIndex("Stock.Item", "AlternativeItemInternalId");
            this.CreateIndex("Stock.ItemAcl", "InternalItemId");
            this.CreateIndex("Stock.ItemCategory", "ParentInternalId");
            this.CreateIndex("Stock.Document", "ItemInternalId");
            this.CreateIndex("Stock.ItemLocationAssignment", "ItemInternalId");
            this.CreateIndex("Stock.ItemLocationAssignment", "LocationInternalId");
            this.CreateIndex("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId");
            this.CreateIndex("Stock.StockLocation", "StorageDeviceInternalId");
            this.CreateIndex("Stock.StockLocation", "StorageModuleInternalId");
            this.CreateIndex("Stock.StockLocationAcl", "InternalStockLocationId");
            this.CreateIndex("Stock.SerializedItemInstance", "ItemInternalId");
            this.CreateIndex("Stock.SerializedItemInstance", "StockLocationInternalId");
            this.CreateIndex("Stock.StorageDevice", "DeviceInternalId");
            this.CreateIndex("Stock.StorageDeviceAcl", "InternalStorageDeviceId");
            this.CreateIndex("Stock.StorageModule", "StorageDeviceInternalId");
            this.CreateIndex("Stock.SparePartRelation", "ItemInternalId");
            this.CreateIndex("Stock.SparePartRelation", "SparePartInternalId");
            this.CreateIndex("Stock.ServiceCalibration", "ItemInternalId");
            this.CreateIndex("Stock.ItemTranslation", "ItemInternalId");
            this.CreateIndex("Stock.DeviceInformation", "DeviceInternalId");
            this.CreateIndex("Stock.DeviceSettings", "DeviceInternalId");
            this.CreateIndex("Stock.Stock", "CentralStockInternalId");
            this.CreateIndex("Stock.StockAcl", "InternalStockId");
            this.CreateIndex("Stock.ItemActionListAcl", "InternalItemActionListId");
            this.CreateIndex("Stock.ItemAction", "ItemActionListInternalId");
            this.CreateIndex("Stock.ItemLocationQuantity", "ItemLocationAssignmentInternalId");
            this.CreateIndex("Stock.PickCostAllocation", "PickInternalId");
            this.CreateIndex("Stock.ReturnCostAllocation", "ReturnInternalId");
            this.CreateIndex("Stock.Inventory", "InternalDeviceId");
            this.CreateIndex("Stock.InventoryItemAssignment", "InternalInventoryId");
            this.CreateIndex("Stock.CostAllocationLevelAcl", "LevelInternalId");
            this.CreateIndex("Stock.CostAllocationDefinition", "InternalLevelId");
            this.CreateIndex("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId");
            this.CreateIndex("Stock.CostAllocationUnit", "InternalParentId");
            this.CreateIndex("Stock.CostAllocationUnit", "InternalDefintionId");
            this.CreateIndex("Stock.CostAllocationUnitAcl", "UnitInternalId");
            this.AddForeignKey("Stock.DeviceAcl", "InternalDeviceId", "Stock.Device", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId", "Stock.ItemDeviceAssignment", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemDeviceAssignment", "DeviceInternalId", "Stock.Device", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemAcl", "InternalItemId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.Item", "AlternativeItemInternalId", "Stock.Item", "InternalId");
            this.AddForeignKey("Stock.ItemCategory", "ParentInternalId", "Stock.ItemCategory", "InternalId");
            this.AddForeignKey("Stock.Item", "CategoryInternalId", "Stock.ItemCategory", "InternalId");
            this.AddForeignKey("Stock.Document", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId", "Stock.ItemLocationAssignment", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemLocationAssignment", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.StockLocationAcl", "InternalStockLocationId", "Stock.StockLocation", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.SerializedItemInstance", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.SerializedItemInstance", "StockLocationInternalId", "Stock.StockLocation", "InternalId");
            this.AddForeignKey("Stock.StorageDeviceAcl", "InternalStorageDeviceId", "Stock.StorageDevice", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.StorageModule", "StorageDeviceInternalId", "Stock.StorageDevice", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.StockLocation", "StorageDeviceInternalId", "Stock.StorageDevice", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.StockLocation", "StorageModuleInternalId", "Stock.StorageModule", "InternalId");
            this.AddForeignKey("Stock.ItemLocationAssignment", "LocationInternalId", "Stock.StockLocation", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.SparePartRelation", "ItemInternalId", "Stock.Item", "InternalId");
            this.AddForeignKey("Stock.SparePartRelation", "SparePartInternalId", "Stock.Item", "InternalId");
            this.AddForeignKey("Stock.ServiceCalibration", "ItemInternalId", "Stock.Item", "InternalId");
            this.AddForeignKey("Stock.ItemTranslation", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemDeviceAssignment", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.DeviceInformation", "DeviceInternalId", "Stock.Device", "InternalId");
            this.AddForeignKey("Stock.DeviceSettings", "DeviceInternalId", "Stock.Device", "InternalId");
            this.AddForeignKey("Stock.StockAcl", "InternalStockId", "Stock.Stock", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.Stock", "CentralStockInternalId", "Stock.Stock", "InternalId");
            this.AddForeignKey("Stock.Device", "StockInternalId", "Stock.Stock", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.StorageDevice", "DeviceInternalId", "Stock.Device", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemActionListAcl", "InternalItemActionListId", "Stock.ItemActionList", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemAction", "ItemActionListInternalId", "Stock.ItemActionList", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ItemLocationQuantity", "ItemLocationAssignmentInternalId", "Stock.ItemLocationAssignment", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.PickCostAllocation", "PickInternalId", "Stock.Pick", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.ReturnCostAllocation", "ReturnInternalId", "Stock.Return", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.Inventory", "InternalDeviceId", "Stock.Device", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.InventoryItemAssignment", "InternalInventoryId", "Stock.Inventory", "InternalId");
            this.AddForeignKey("Stock.CostAllocationLevelAcl", "LevelInternalId", "Stock.CostAllocationLevel", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId", "Stock.CostAllocationDefinition", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.CostAllocationDefinition", "InternalLevelId", "Stock.CostAllocationLevel", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.CostAllocationUnitAcl", "UnitInternalId", "Stock.CostAllocationUnit", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.CostAllocationUnit", "InternalDefintionId", "Stock.CostAllocationDefinition", "InternalId", cascadeDelete: true);
            this.AddForeignKey("Stock.CostAllocationUnit", "InternalParentId", "Stock.CostAllocationUnit", "InternalId");
        }

        public override void Down()
        {
            this.DropForeignKey("Stock.CostAllocationUnit", "InternalParentId", "Stock.CostAllocationUnit");
            this.DropForeignKey("Stock.CostAllocationUnit", "InternalDefintionId", "Stock.CostAllocationDefinition");
            this.DropForeignKey("Stock.CostAllocationUnitAcl", "UnitInternalId", "Stock.CostAllocationUnit");
            this.DropForeignKey("Stock.CostAllocationDefinition", "InternalLevelId", "Stock.CostAllocationLevel");
            this.DropForeignKey("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId", "Stock.CostAllocationDefinition");
            this.DropForeignKey("Stock.CostAllocationLevelAcl", "LevelInternalId", "Stock.CostAllocationLevel");
            this.DropForeignKey("Stock.InventoryItemAssignment", "InternalInventoryId", "Stock.Inventory");
            this.DropForeignKey("Stock.Inventory", "InternalDeviceId", "Stock.Device");
            this.DropForeignKey("Stock.ReturnCostAllocation", "ReturnInternalId", "Stock.Return");
            this.DropForeignKey("Stock.PickCostAllocation", "PickInternalId", "Stock.Pick");
            this.DropForeignKey("Stock.ItemLocationQuantity", "ItemLocationAssignmentInternalId", "Stock.ItemLocationAssignment");
            this.DropForeignKey("Stock.ItemAction", "ItemActionListInternalId", "Stock.ItemActionList");
            this.DropForeignKey("Stock.ItemActionListAcl", "InternalItemActionListId", "Stock.ItemActionList");
            this.DropForeignKey("Stock.StorageDevice", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.Device", "StockInternalId", "Stock.Stock");
            this.DropForeignKey("Stock.Stock", "CentralStockInternalId", "Stock.Stock");
            this.DropForeignKey("Stock.StockAcl", "InternalStockId", "Stock.Stock");
            this.DropForeignKey("Stock.DeviceSettings", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.DeviceInformation", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.ItemDeviceAssignment", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemTranslation", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ServiceCalibration", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.SparePartRelation", "SparePartInternalId", "Stock.Item");
            this.DropForeignKey("Stock.SparePartRelation", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemLocationAssignment", "LocationInternalId", "Stock.StockLocation");
            this.DropForeignKey("Stock.StockLocation", "StorageModuleInternalId", "Stock.StorageModule");
            this.DropForeignKey("Stock.StockLocation", "StorageDeviceInternalId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.StorageModule", "StorageDeviceInternalId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.StorageDeviceAcl", "InternalStorageDeviceId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.SerializedItemInstance", "StockLocationInternalId", "Stock.StockLocation");
            this.DropForeignKey("Stock.SerializedItemInstance", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.StockLocationAcl", "InternalStockLocationId", "Stock.StockLocation");
            this.DropForeignKey("Stock.ItemLocationAssignment", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId", "Stock.ItemLocationAssignment");
            this.DropForeignKey("Stock.Document", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.Item", "CategoryInternalId", "Stock.ItemCategory");
            this.DropForeignKey("Stock.ItemCategory", "ParentInternalId", "Stock.ItemCategory");
            this.DropForeignKey("Stock.Item", "AlternativeItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemAcl", "InternalItemId", "Stock.Item");
            this.DropForeignKey("Stock.ItemDeviceAssignment", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId", "Stock.ItemDeviceAssignment");
            this.DropForeignKey("Stock.DeviceAcl", "InternalDeviceId", "Stock.Device");
            this.DropIndex("Stock.CostAllocationUnitAcl", new[] { "UnitInternalId" });
            this.DropIndex("Stock.CostAllocationUnit", new[] { "InternalDefintionId" });
            this.DropIndex("Stock.CostAllocationUnit", new[] { "InternalParentId" });
            this.DropIndex("Stock.CostAllocationDefinitionAcl", new[] { "DefinitionInternalId" });
            this.DropIndex("Stock.CostAllocationDefinition", new[] { "InternalLevelId" });
            this.DropIndex("Stock.CostAllocationLevelAcl", new[] { "LevelInternalId" });
            this.DropIndex("Stock.InventoryItemAssignment", new[] { "InternalInventoryId" });
            this.DropIndex("Stock.Inventory", new[] { "InternalDeviceId" });
            this.DropIndex("Stock.ReturnCostAllocation", new[] { "ReturnInternalId" });
            this.DropIndex("Stock.PickCostAllocation", new[] { "PickInternalId" });
            this.DropIndex("Stock.ItemLocationQuantity", new[] { "ItemLocationAssignmentInternalId" });
            this.DropIndex("Stock.ItemAction", new[] { "ItemActionListInternalId" });
            this.DropIndex("Stock.ItemActionListAcl", new[] { "InternalItemActionListId" });
            this.DropIndex("Stock.StockAcl", new[] { "InternalStockId" });
            this.DropIndex("Stock.Stock", new[] { "CentralStockInternalId" });
            this.DropIndex("Stock.DeviceSettings", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.DeviceInformation", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.ItemTranslation", new[] { "ItemInternalId" });
            this.DropIndex("Stock.ServiceCalibration", new[] { "ItemInternalId" });
            this.DropIndex("Stock.SparePartRelation", new[] { "SparePartInternalId" });
            this.DropIndex("Stock.SparePartRelation", new[] { "ItemInternalId" });
            this.DropIndex("Stock.StorageModule", new[] { "StorageDeviceInternalId" });
            this.DropIndex("Stock.StorageDeviceAcl", new[] { "InternalStorageDeviceId" });
            this.DropIndex("Stock.StorageDevice", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.SerializedItemInstance", new[] { "StockLocationInternalId" });
            this.DropIndex("Stock.SerializedItemInstance", new[] { "ItemInternalId" });
            this.DropIndex("Stock.StockLocationAcl", new[] { "InternalStockLocationId" });
            this.DropIndex("Stock.StockLocation", new[] { "StorageModuleInternalId" });
            this.DropIndex("Stock.StockLocation", new[] { "StorageDeviceInternalId" });
            this.DropIndex("Stock.ItemLocationAssignmentAcl", new[] { "InternalItemLocationAssignmentId" });
            this.DropIndex("Stock.ItemLocationAssignment", new[] { "LocationInternalId" });
            this.DropIndex("Stock.ItemLocationAssignment", new[] { "ItemInternalId" });
            this.DropIndex("Stock.Document", new[] { "ItemInternalId" });
            this.DropIndex("Stock.ItemCategory", new[] { "ParentInternalId" });
            this.DropIndex("Stock.ItemAcl", new[] { "InternalItemId" });
            this.DropIndex("Stock.Item", new[] { "AlternativeItemInternalId" });
            this.DropIndex("Stock.Item", new[] { "CategoryInternalId" });
            this.DropIndex("Stock.ItemDeviceAssignmentAcl", new[] { "InternalItemDeviceAssignmentId" });
            this.DropIndex("Stock.ItemDeviceAssignment", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.ItemDeviceAssignment", new[] { "ItemInternalId" });
            this.DropIndex("Stock.DeviceAcl", new[] { "InternalDeviceId" });
            this.DropIndex("Stock.Device", new[] { "StockInternalId" });
            this.DropTable(
                "Stock.VendorSettings",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_VendorSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_VendorSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable("Stock.Event");
            this.DropTable(
                "Stock.SettingsView",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable("Stock.TranslationEntry");
            this.DropTable(
                "Stock.PickQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.TimePeriodQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_TimePeriodQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_TimePeriodQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ShiftQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShiftQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShiftQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.EntityThumbnail",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityThumbnail_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityThumbnail_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationStructure",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationStructure_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationStructure_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationUnitAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnitAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnitAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationUnit",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnit_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnit_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationDefinitionAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinitionAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinitionAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationDefinition",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinition_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinition_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationLevelAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevelAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevelAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationLevel",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevel_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevel_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ShopFloorPrivileges",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShopFloorPrivileges_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShopFloorPrivileges_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.EntityPermission",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityPermission_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityPermission_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.InventoryItemAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_InventoryItemAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_InventoryItemAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Inventory",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Inventory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Inventory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ReturnCostAllocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ReturnCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ReturnCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Return",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Return_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Return_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.PickCostAllocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Pick",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Pick_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Pick_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionQuantity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionQuantity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationQuantity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "dbo.DailyUseSerializedItemInstance",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseSerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DailyUseItemLocationAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DailyUseItemDeviceAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemImage",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemImage_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemAction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionListAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionListAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionListAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionList",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionList_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Stock",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Stock_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Stock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceSettings",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceInformation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceInformation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceInformation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemTranslation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ServiceCalibration",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ServiceCalibration_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ServiceCalibration_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.SparePartRelation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SparePartRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SparePartRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageModule",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageModule_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageModule_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageDeviceAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageDevice",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDevice_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDevice_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.SerializedItemInstance",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SerializedItemInstance_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockLocationAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocationAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocationAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockLocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationAssignmentAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Document",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Document_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Document_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemCategory",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemCategory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemCategory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Item",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Item_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Item_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemDeviceAssignmentAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemDeviceAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Device",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Device_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Device_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
        }
    }
}
