using System;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    using Eldatix.TorvaNia.VendingMachines.Contracts;
#if VENDOR_ADAPTERS
    using global::TorvaNia.VendingMachines.Adapters.Axcess;
#endif
    using global::TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
    using global::TorvaNia.VendingMachines.Adapters.AutoCrib;
#if VENDOR_ADAPTERS
    using global::TorvaNia.VendingMachines.Adapters.Edge;
#endif
    using global::TorvaNia.VendingMachines.Adapters.LORRIFEN;
    using global::TorvaNia.VendingMachines.Adapters.FMBL03;
#if VENDOR_ADAPTERS
    using global::TorvaNia.VendingMachines.Adapters.FMBL05;
#endif
    using global::TorvaNia.VendingMachines.Adapters.FMBL05_2;
    using global::TorvaNia.VendingMachines.Adapters.Lista;
    using global::TorvaNia.VendingMachines.Adapters.Lista2023;
#if VENDOR_ADAPTERS
    using global::TorvaNia.VendingMachines.Adapters.MegaStore;
#endif
#if VENDOR_ADAPTERS
    using TorvaNia.VendingMachines.Adapters.Lantario;
#endif
    using global::TorvaNia.VendingMachines.Adapters.NorteTor;
    using global::TorvaNia.VendingMachines.Adapters.LantarioTB300;
#if VENDOR_ADAPTERS
    using global::TorvaNia.VendingMachines.Adapters.Solo;
#endif
    using global::TorvaNia.VendingMachines.Adapters.Kardex;
    using global::TorvaNia.VendingMachines.Adapters.SignifiToolbox;
    using global::TorvaNia.VendingMachines.Adapters.ModulaLift;
    using TorvaNia.VendingMachines.Adapters.MphAvc100;
    using global::TorvaNia.VendingMachines.Adapters.Galrito;
    using global::TorvaNia.VendingMachines.Adapters.HanelLift;
    using global::TorvaNia.VendingMachines.ApexApi;

    // Cases under VENDOR_ADAPTERS name adapter classes that no project holds yet (Axcess, Edge, FMBL05,
    // MegaStore, Mph, Lantario, Solo, AutoCrib VX500/LX2000); until they exist those types reach the
    // default case.
    internal static class AdapterFactory
    {
        public static string GetAdapterKey(AdapterType adapterType, int customerId, string deviceId, string storageDeviceId)
        {
            // Builds the key as "type_customer_device_storage". For example, Lista, 12, "A1" and
            // "S3" give "Lista_12_A1_S3". A null id becomes an empty segment, as in
            // "Lista_12_A1_". Parts are not escaped, so keys stay distinct only while the ids
            // themselves contain no "_".
            return $"{adapterType}_{customerId}_{deviceId}_{storageDeviceId}";
        }

        /// <summary>
        /// Every call builds a new adapter instance. Nothing is cached or shared here.
        /// </summary>
        public static IMachineAdapter CreateAdapter(AdapterType type)
        {
            switch (type)
            {
                // Both Ahno types use the same adapter class. The constructor flag is false for
                // the single type and true for the multi-field type.
                case AdapterType.AhnoSmartLock:
                    return new AhnoSmartLockAdapter(false);
                case AdapterType.AhnoMultiFieldSmartLock:
                    return new AhnoSmartLockAdapter(true);
#if VENDOR_ADAPTERS
                case AdapterType.Axcess:
                    return new AxcessAdapter();
#endif
                case AdapterType.AutoCribTX750:
                    return new AutoCribTX750Adapter();
#if VENDOR_ADAPTERS
                case AdapterType.AutoCribVX500:
                    return new AutoCribVX500Adapter();
#endif
                case AdapterType.AutoCribVX1000:
                    return new AutoCribVX1000Adapter();
#if VENDOR_ADAPTERS
                case AdapterType.AutoCribLX2000:
                    return new AutoCribLX2000Adapter();
#endif
                case AdapterType.AutoCribAutoLockerFX:
                    return new AutoCribAutoLockerFXAdapter();
#if VENDOR_ADAPTERS
                case AdapterType.Edge:
                    return new EdgeAdapter();
#endif
                case AdapterType.LORRIFEN:
                    return new NORBETRA01AdapterProxy();
                case AdapterType.FMBL03:
                    return new FMBL03Adapter();
#if VENDOR_ADAPTERS
                case AdapterType.FMBL05:
                   return new FMBL05Adapter();
#endif
                case AdapterType.FMBL05_2:
                    return new FMBL05_2Adapter();
                case AdapterType.Lista:
                   return new ListaAdapter();
                case AdapterType.Lista2023:
                    return new Lista2023Adapter();
#if VENDOR_ADAPTERS
                case AdapterType.MegaStore:
                   return new MegaStoreAdapter();
#endif
#if VENDOR_ADAPTERS
                case AdapterType.Mph:
                    return new MphAdapter();
#endif
#if VENDOR_ADAPTERS
                case AdapterType.Lantario:
                    return new LantarioAdapter();
#endif
                case AdapterType.NorteTor:
                    return new NorteTorAdapter();
                case AdapterType.LantarioTB300:
                    return new LantarioTB300Adapter();
#if VENDOR_ADAPTERS
                case AdapterType.Solo:
                    return new SoloAdapter();
#endif
                // Kardex and KardexTower deliberately fall through to one shared adapter.
                case AdapterType.Kardex:
                case AdapterType.KardexTower:
                    return new KardexAdapter();
                case AdapterType.SignifiToolbox:
                    return new SignifiToolboxAdapter();
                case AdapterType.ModulaLift:
                    return new ModulaLiftAdapter();
                case AdapterType.MphAvc100:
                    return new MphAvc100Adapter();
                case AdapterType.GalritoCompactLift:
                    return new GalritoCompactAdapter();
                case AdapterType.HanelLift:
                    return new HanelLiftAdapter();
                case AdapterType.ApexRobotic:
                    return new ApexRoboticAdapter();
                case AdapterType.ApexNonRobotic:
                    return new ApexNonRoboticAdapter();
                case AdapterType.ApexNonRoboticWithTorque:
                    return new ApexNonRoboticWithTorqueAdapter();
                // Any enum member without a case lands here, including newly added ones, so each
                // new AdapterType needs its own case. The plain Exception means callers can only
                // catch it as a general Exception.
                default:
                    throw new Exception($"Invalid adapter type: {type}");
            }
        }
    }
}
