using System;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    /// <summary>
    /// The library calls the adapter makes. Where the native library cannot be loaded (a 64-bit or
    /// non-Windows process), a managed implementation set as StandIn answers them instead.
    /// </summary>
    public interface ILECLibrary
    {
        int LECGetLibraryVersion(ref LECLibraryFacade.LECVersion libraryVersion);
        int LECConnectCabinet(ref LECLibraryFacade.LECEntityHandle entityHandle, string ipAddress, int portNumber);
        int LECDisconnectCabinet(ref LECLibraryFacade.LECEntityHandle entityHandle);
        int LECGetCabinetInfo(ref LECLibraryFacade.LECEntityHandle cabinetEntityHandle, IntPtr context, LECLibraryFacade.LECCabinetInfoCallbackType callbackFunction);
        int LECGetDrawerInfo(ref LECLibraryFacade.LECEntityHandle drawerEntityHandle, IntPtr context, LECLibraryFacade.LECDrawerInfoCallbackType callbackFunction);
        int LECGetBackplaneInfo(ref LECLibraryFacade.LECEntityHandle backplaneEntityHandle, IntPtr context, LECLibraryFacade.LECBackplaneInfoCallbackType callbackFunction);
        int LECGetBackplaneStatus(ref LECLibraryFacade.LECEntityHandle backplaneEntityHandle, IntPtr context, LECLibraryFacade.LECBackplaneStatusCallbackType callbackFunction);
        int LECGetCompartmentStatus(ref LECLibraryFacade.LECEntityHandle compartmentEntityHandle, IntPtr context, LECLibraryFacade.LECCompartmentStatusCallbackType callbackFunction);
        int LECSetLEDs(ref LECLibraryFacade.LECEntityHandle entityHandle, IntPtr leds, byte count, LECLibraryFacade.Side side, LECLibraryFacade.ColourSpec colour1, byte time1, LECLibraryFacade.ColourSpec colour2, byte time2, IntPtr context, LECLibraryFacade.LECSetResponseCallbackType callbackFunction);
        int LECUnlock(ref LECLibraryFacade.LECEntityHandle entityHandle, IntPtr context, LECLibraryFacade.LECSetResponseCallbackType callbackFunction);
        int LECLock(ref LECLibraryFacade.LECEntityHandle entityHandle, IntPtr context, LECLibraryFacade.LECSetResponseCallbackType callbackFunction);
        int LECRegisterBasicEventCallback(ref LECLibraryFacade.LECEntityHandle cabinetEntityHandle, IntPtr context, LECLibraryFacade.LECBasicEventCallbackType callbackFunction);
        int LECRegisterInfoEventCallback(ref LECLibraryFacade.LECEntityHandle cabinetEntityHandle, IntPtr context, LECLibraryFacade.LECInfoEventCallbackType callbackFunction);
    }

    public partial class LECLibraryFacade
    {
        /// <summary>
        /// When set, the calls below go to it instead of lec-library_x86.dll.
        /// </summary>
        public static ILECLibrary StandIn { get; set; }

        public static int LECGetLibraryVersion(ref LECVersion libraryVersion)
            => StandIn != null ? StandIn.LECGetLibraryVersion(ref libraryVersion) : NativeLECGetLibraryVersion(ref libraryVersion);

        public static int LECConnectCabinet(ref LECEntityHandle entityHandle, string ipAddress, int portNumber)
            => StandIn != null ? StandIn.LECConnectCabinet(ref entityHandle, ipAddress, portNumber) : NativeLECConnectCabinet(ref entityHandle, ipAddress, portNumber);

        public static int LECDisconnectCabinet(ref LECEntityHandle entityHandle)
            => StandIn != null ? StandIn.LECDisconnectCabinet(ref entityHandle) : NativeLECDisconnectCabinet(ref entityHandle);

        public static int LECGetCabinetInfo(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECCabinetInfoCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECGetCabinetInfo(ref cabinetEntityHandle, context, callbackFunction) : NativeLECGetCabinetInfo(ref cabinetEntityHandle, context, callbackFunction);

        public static int LECGetDrawerInfo(ref LECEntityHandle drawerEntityHandle, IntPtr context, LECDrawerInfoCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECGetDrawerInfo(ref drawerEntityHandle, context, callbackFunction) : NativeLECGetDrawerInfo(ref drawerEntityHandle, context, callbackFunction);

        public static int LECGetBackplaneInfo(ref LECEntityHandle backplaneEntityHandle, IntPtr context, LECBackplaneInfoCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECGetBackplaneInfo(ref backplaneEntityHandle, context, callbackFunction) : NativeLECGetBackplaneInfo(ref backplaneEntityHandle, context, callbackFunction);

        public static int LECGetBackplaneStatus(ref LECEntityHandle backplaneEntityHandle, IntPtr context, LECBackplaneStatusCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECGetBackplaneStatus(ref backplaneEntityHandle, context, callbackFunction) : NativeLECGetBackplaneStatus(ref backplaneEntityHandle, context, callbackFunction);

        public static int LECGetCompartmentStatus(ref LECEntityHandle compartmentEntityHandle, IntPtr context, LECCompartmentStatusCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECGetCompartmentStatus(ref compartmentEntityHandle, context, callbackFunction) : NativeLECGetCompartmentStatus(ref compartmentEntityHandle, context, callbackFunction);

        public static int LECSetLEDs(ref LECEntityHandle entityHandle, IntPtr leds, byte count, Side side, ColourSpec colour1, byte time1, ColourSpec colour2, byte time2, IntPtr context, LECSetResponseCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECSetLEDs(ref entityHandle, leds, count, side, colour1, time1, colour2, time2, context, callbackFunction) : NativeLECSetLEDs(ref entityHandle, leds, count, side, colour1, time1, colour2, time2, context, callbackFunction);

        public static int LECUnlock(ref LECEntityHandle entityHandle, IntPtr context, LECSetResponseCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECUnlock(ref entityHandle, context, callbackFunction) : NativeLECUnlock(ref entityHandle, context, callbackFunction);

        public static int LECLock(ref LECEntityHandle entityHandle, IntPtr context, LECSetResponseCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECLock(ref entityHandle, context, callbackFunction) : NativeLECLock(ref entityHandle, context, callbackFunction);

        public static int LECRegisterBasicEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECBasicEventCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECRegisterBasicEventCallback(ref cabinetEntityHandle, context, callbackFunction) : NativeLECRegisterBasicEventCallback(ref cabinetEntityHandle, context, callbackFunction);

        public static int LECRegisterInfoEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECInfoEventCallbackType callbackFunction)
            => StandIn != null ? StandIn.LECRegisterInfoEventCallback(ref cabinetEntityHandle, context, callbackFunction) : NativeLECRegisterInfoEventCallback(ref cabinetEntityHandle, context, callbackFunction);
    }
}
