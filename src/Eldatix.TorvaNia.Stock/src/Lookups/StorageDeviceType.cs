/*
 * Maps each storage-device type string to a default set of StorageDeviceCapability members, and
 * sorts type strings into two families. The string constants are used twice: as values that the
 * family checks compare against, and as the keys of DefaultCapabilities, which has one entry per
 * constant, 30 in all. The family checks compare with InvariantCulture, while dictionary lookups
 * use the default ordinal comparer; both are case-sensitive and match whole strings only. Nothing
 * links the family checks to the dictionary, so a new type needs its constant, its dictionary
 * entry and, where wanted, a family method changed separately.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Static, so the constants, the dictionary and the two extension methods are reached through
    /// the type name, or through extension syntax for the methods. Extension syntax works even on a
    /// null string, because the call itself does not dereference the receiver. Across all the
    /// default sets, none holds both CommunicationPort and IpAddress.
    /// </summary>
    public static class StorageDeviceType
    {
        /// <summary>
        /// Its default set has ten members and is the only one with LocationsManagement or Pick.
        /// Along with Axcess, Edge and Solo, it is one of four sets without StorageModules, and
        /// like the four Apex types it has neither CommunicationPort nor IpAddress.
        /// </summary>
        public const string OpenStorage = "";
        /// <summary>
        /// Its defaults are exactly GenericDrawer's fifteen capabilities plus
        /// ControlledStorageModules and ConfigurationFile, seventeen in all; ConfigurationFile
        /// otherwise appears only in the VX500, VX1000 and LX2000 sets.
        /// </summary>
        public const string Lista = "Lista";
        /// <summary>
        /// Compared with Lista, its defaults drop StorageModulesManagement, CommunicationPort,
        /// ConfigurationFile and StorageModuleChange, and add IpAddress and StorageModuleLocking.
        /// Because keys match whole strings, a lookup of "Lista2023" never reaches Lista's entry,
        /// and the reverse holds too.
        /// </summary>
        public const string Lista2023 = "Lista2023";
        /// <summary>
        /// Its set equals VgsNorbetraL05's plus StorageModulesManagement and StorageModuleChange,
        /// and equals Lista's minus ControlledStorageModules and ConfigurationFile.
        /// </summary>
        public const string GenericDrawer = "GenericDrawer";
        /// <summary>
        /// The value is "Lantario", not the constant name. IsLantarioFamily does not include this
        /// type. Its defaults match MphSpiralBox, VgsLorriFen and VgsNorbetraL03 rather than the other two
        /// Lantario types.
        /// </summary>
        public const string LantarioSu2020 = "Lantario";
        /// <summary>
        /// Differs from LantarioTB300 only by having ExtensionCabinets where TB300 has SerialNumber.
        /// Both have DoorsOpening, LocationLighting and Rolo.
        /// </summary>
        public const string NorteTor = "NorteTor";
        /// <summary>
        /// One of seven types whose defaults include SerialNumber; the others are Axcess, Edge,
        /// Solo, MegaStore, GalritoCompact and HanelLift. Unlike LantarioSu2020, it has IpAddress
        /// instead of CommunicationPort, and it has no StorageModulesManagement, LocationChange or
        /// StorageModuleChange. It is one of only two sets with Rolo.
        /// </summary>
        public const string LantarioTB300 = "LantarioTB300";
        /// <summary>
        /// The key is "Mph", which is also the start of MphAvc100's key "MphAvc100". Whole-string
        /// lookup keeps the two apart, and their defaults share only StorageModules and
        /// LocationChange.
        /// </summary>
        public const string MphSpiralBox = "Mph";
        /// <summary>
        /// The value is "NORBETRA-L-01", so a lookup must use that string rather than the constant
        /// name. Its defaults equal VgsNorbetraL03's: the plain Dispense, Restock, Inventory,
        /// Return, Assignment and Move operations, with CommunicationPort.
        /// </summary>
        public const string VgsLorriFen = "NORBETRA-L-01";
        /// <summary>
        /// Going from this set to VgsNorbetraL05's means swapping Dispense for ControlledPick, and
        /// Restock, Inventory, Return, Assignment and Move for their Controlled forms. It also adds
        /// LocationLocking, LocationReopen, MultipleItemsOnLocation and SerializedItemsOnLocation,
        /// and drops StorageModulesManagement and StorageModuleChange; CommunicationPort and
        /// LocationChange stay in both.
        /// </summary>
        public const string VgsNorbetraL03 = "NORBETRA-L-03";
        /// <summary>
        /// Its defaults are AutoCribTX750's plus LocationChange, and they are identical to
        /// VgsNorbetraL052's.
        /// </summary>
        public const string VgsNorbetraL05 = "NORBETRA-L-05";
        /// <summary>
        /// "NORBETRA-L-05-2" begins with "NORBETRA-L-05". Comparisons use the whole string, so the two stay
        /// separate keys even though their defaults are identical.
        /// </summary>
        public const string VgsNorbetraL052 = "NORBETRA-L-05-2";
        /// <summary>
        /// Among the four Apex types, only Axcess and MegaStore use Controlled operations. Only
        /// Axcess has ControlledInventory, MultipleItemsOnLocation or SerializedItemsOnLocation.
        /// Like Edge and Solo, it has no StorageModules, and all four Apex types carry
        /// SerialNumber.
        /// </summary>
        public const string Axcess = "Axcess";
        /// <summary>
        /// Edge and Solo have identical defaults and are the only types with SingleDispense. Their
        /// set is the plain Dispense group plus SerialNumber, with no StorageModules,
        /// CommunicationPort or IpAddress.
        /// </summary>
        public const string Edge = "Edge";
        /// <summary>
        /// It has its own key with the same value as Edge's, so changing one of the two entries
        /// leaves the other as it was.
        /// </summary>
        public const string Solo = "Solo";
        /// <summary>
        /// Its defaults, seven members, form the smallest set, and it is the only type with
        /// WeightedLocations. It is also the only type using ControlledPick whose set lacks both
        /// ControlledInventory and ControlledMove.
        /// </summary>
        public const string MegaStore = "MegaStore";
        /// <summary>
        /// Its twelve defaults are VgsNorbetraL05's minus LocationChange. It has CommunicationPort
        /// where the other four AutoCrib types have IpAddress.
        /// </summary>
        public const string AutoCribTX750 = "AutoCribTX750";
        /// <summary>
        /// VX500, VX1000 and LX2000 share one fourteen-member set: TX750's, with CommunicationPort
        /// replaced by IpAddress and with StorageModulesManagement and ConfigurationFile added (12
        /// - 1 + 1 + 2 = 14).
        /// </summary>
        public const string AutoCribVX500 = "AutoCribVX500";
        /// <summary>
        /// Same defaults as AutoCribVX500, held in a separate entry.
        /// </summary>
        public const string AutoCribVX1000 = "AutoCribVX1000";
        /// <summary>
        /// Same defaults as VX500 and VX1000. None of the three has LocationChange, which
        /// AutoCribAutoLockerFX does have.
        /// </summary>
        public const string AutoCribLX2000 = "AutoCribLX2000";
        /// <summary>
        /// Its set equals Lista2023's without StorageModuleLocking. It is the only AutoCrib type
        /// with ControlledStorageModules or LocationChange.
        /// </summary>
        public const string AutoCribAutoLockerFX = "AutoCribAutoLockerFX";
        /// <summary>
        /// The lift types build on this set. MegamatRS adds Shelves, which no other type has.
        /// ModulaLift adds SharedController, GalritoCompact adds SharedController and SerialNumber,
        /// and HanelLift adds those plus ControlledFlowFinish.
        /// </summary>
        public const string KardexShuttleXP = "KardexShuttleXP";
        /// <summary>
        /// Neither family method returns true for the lift types, so in this file they are grouped
        /// only by the capabilities they share, such as Trays and Openings, which no other set has.
        /// </summary>
        public const string KardexMegamatRS = "KardexMegamatRS";
        /// <summary>
        /// Its defaults are AhnoSmartLock's plus ControlledStorageModules. These two,
        /// AhnoToolAssembly and Lista2023 are the only types with StorageModuleLocking.
        /// </summary>
        public const string SignifiToolbox = "SignifiToolbox";
        /// <summary>
        /// Six types have SharedController: ModulaLift, GalritoCompact and HanelLift, plus the two
        /// Ahno types and SignifiToolbox. The three lifts pair it with IpAddress, and the other
        /// three with CommunicationPort.
        /// </summary>
        public const string ModulaLift = "ModulaLift";
        /// <summary>
        /// It is the only type with ConfigurableNumberOfLocations, and the only one outside the
        /// sets built on KardexShuttleXP with ConfirmButtons. Like AhnoToolAssembly, it has
        /// SingleQuantityOnLocation and no MultipleItemsOnLocation, and it shares
        /// ControlledFlowFinish only with HanelLift.
        /// </summary>
        public const string MphAvc100 = "MphAvc100";
        /// <summary>
        /// Its defaults have eighteen members, one fewer than HanelLift's.
        /// </summary>
        public const string GalritoCompact = "GalritoCompact";
        /// <summary>
        /// With nineteen members, this is the largest default set.
        /// </summary>
        public const string HanelLift = "HanelLift";
        /// <summary>
        /// Its set has CommunicationPort, LocationLocking, StorageModuleLocking and
        /// SharedController. Unlike SignifiToolbox, it has no ControlledStorageModules, and it also
        /// has neither StorageModulesManagement nor LocationChange.
        /// </summary>
        public const string AhnoSmartLock = "AhnoSmartLock";
        /// <summary>
        /// Its set is AhnoSmartLock's with MultipleItemsOnLocation replaced by
        /// SingleQuantityOnLocation; SerializedItemsOnLocation stays.
        /// </summary>
        public const string AhnoToolAssembly = "AhnoToolAssembly";

        /// <summary>
        /// Returns true only for NorteTor and LantarioTB300; LantarioSu2020 ("Lantario") returns
        /// false. A null argument returns false without throwing. The comparison is case-sensitive,
        /// so "nortetor" does not match.
        /// </summary>
        public static bool IsLantarioFamily(this string storageDeviceType)
        {
            // The InvariantCulture comparison is culture-aware but still case-sensitive, and it is
            // not the ordinal comparison that DefaultCapabilities uses for its keys. Because of
            // the short-circuit OR, "NorteTor" is settled by the first comparison.
            return string.Equals(storageDeviceType, NorteTor, StringComparison.InvariantCulture)
                   || string.Equals(storageDeviceType, LantarioTB300, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Returns true for exactly Axcess, Edge, Solo and MegaStore, using the same case-sensitive
        /// InvariantCulture comparison as IsLantarioFamily. A null or unlisted string yields false
        /// without throwing, since string.Equals accepts null on either side. The four members do
        /// not share one capability pattern: they differ in plain versus Controlled operations and
        /// in having StorageModules.
        /// </summary>
        public static bool IsApexFamily(this string storageDeviceType)
        {
            // Evaluated in order with short-circuit OR, so order changes only how many comparisons
            // run, not the result. For example, "MegaStore" fails three comparisons and matches
            // the fourth, while "Axcess" stops at the first.
            return string.Equals(storageDeviceType, Axcess, StringComparison.InvariantCulture)
                   || string.Equals(storageDeviceType, Edge, StringComparison.InvariantCulture)
                   || string.Equals(storageDeviceType, Solo, StringComparison.InvariantCulture)
                   || string.Equals(storageDeviceType, MegaStore, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Each value is the bitwise OR of the listed StorageDeviceCapability members. The
        /// collection initializer calls Add, so a duplicate key would throw during type
        /// initialization; the 30 keys here are distinct. The indexer throws KeyNotFoundException
        /// for an unlisted type and ArgumentNullException for null, while TryGetValue returns false
        /// for an unlisted type. readonly fixes only the reference, so a change to an entry is seen
        /// by every later lookup. No set mixes plain and Controlled operations, and LocationLocking
        /// and LocationReopen always appear together.
        /// </summary>
        public static readonly Dictionary<string, StorageDeviceCapability> DefaultCapabilities = new Dictionary<string, StorageDeviceCapability>
        {
            {
                OpenStorage,
                StorageDeviceCapability.LocationsManagement |
                StorageDeviceCapability.Pick |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.LocationChange
            },
            {
                Lista,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.ControlledStorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.ConfigurationFile |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                AhnoSmartLock,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.StorageModuleLocking |
                StorageDeviceCapability.SharedController
            },
            {
                AhnoToolAssembly,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.StorageModuleLocking |
                StorageDeviceCapability.SharedController |
                StorageDeviceCapability.SingleQuantityOnLocation
            },
            {
                Lista2023,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledStorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleLocking
            },
            {
                MphSpiralBox,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                NorteTor,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.DoorsOpening |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.ExtensionCabinets |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.Rolo |
                StorageDeviceCapability.Move
            },
            {
                LantarioTB300,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.DoorsOpening |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.Rolo |
                StorageDeviceCapability.Move
            },
            {
                LantarioSu2020,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                GenericDrawer,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                VgsLorriFen,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                VgsNorbetraL03,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.StorageModuleChange
            },
            {
                VgsNorbetraL05,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange
            },
            {
                VgsNorbetraL052,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange
            },
            {
                Axcess,
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove
            },
            {
                Edge,
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.SingleDispense
            },
            {
                Solo,
                StorageDeviceCapability.Dispense |
                StorageDeviceCapability.Restock |
                StorageDeviceCapability.Inventory |
                StorageDeviceCapability.Return |
                StorageDeviceCapability.Assignment |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.Move |
                StorageDeviceCapability.SingleDispense
            },
            {
                MegaStore,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.WeightedLocations
            },
            {
                AutoCribTX750,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen
            },
            {
                AutoCribVX500,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.ConfigurationFile |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen
            },
            {
                AutoCribVX1000,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.ConfigurationFile |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen
            },
            {
                AutoCribLX2000,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.ConfigurationFile |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen
            },
            {
                AutoCribAutoLockerFX,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledStorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.LocationChange
            },
            {
                KardexMegamatRS,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.StorageModuleChange |
                StorageDeviceCapability.Trays |
                StorageDeviceCapability.Openings |
                StorageDeviceCapability.ConfirmButtons |
                StorageDeviceCapability.Shelves
            },
            {
                KardexShuttleXP,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.StorageModuleChange |
                StorageDeviceCapability.Trays |
                StorageDeviceCapability.Openings |
                StorageDeviceCapability.ConfirmButtons
            },
            {
                SignifiToolbox,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledStorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.CommunicationPort |
                StorageDeviceCapability.LocationLocking |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationReopen |
                StorageDeviceCapability.StorageModuleLocking |
                StorageDeviceCapability.SharedController
            },
            {
                ModulaLift,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.StorageModuleChange |
                StorageDeviceCapability.Trays |
                StorageDeviceCapability.Openings |
                StorageDeviceCapability.ConfirmButtons |
                StorageDeviceCapability.SharedController
            },
            {
                MphAvc100,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.LocationChange |
                StorageDeviceCapability.ConfirmButtons |
                StorageDeviceCapability.ConfigurableNumberOfLocations |
                StorageDeviceCapability.SingleQuantityOnLocation |
                StorageDeviceCapability.ControlledFlowFinish
            },
            {
                GalritoCompact,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.StorageModuleChange |
                StorageDeviceCapability.Trays |
                StorageDeviceCapability.Openings |
                StorageDeviceCapability.ConfirmButtons |
                StorageDeviceCapability.SharedController
            },
            {
                HanelLift,
                StorageDeviceCapability.StorageModules |
                StorageDeviceCapability.StorageModulesManagement |
                StorageDeviceCapability.LocationLighting |
                StorageDeviceCapability.ControlledPick |
                StorageDeviceCapability.ControlledRestock |
                StorageDeviceCapability.ControlledInventory |
                StorageDeviceCapability.ControlledReturn |
                StorageDeviceCapability.ControlledAssignment |
                StorageDeviceCapability.IpAddress |
                StorageDeviceCapability.SerialNumber |
                StorageDeviceCapability.MultipleItemsOnLocation |
                StorageDeviceCapability.SerializedItemsOnLocation |
                StorageDeviceCapability.ControlledMove |
                StorageDeviceCapability.StorageModuleChange |
                StorageDeviceCapability.Trays |
                StorageDeviceCapability.Openings |
                StorageDeviceCapability.ConfirmButtons |
                StorageDeviceCapability.SharedController |
                StorageDeviceCapability.ControlledFlowFinish
            }
        };
    }
}
