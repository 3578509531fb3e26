/*
 * Binds a native cabinet-and-locker control library through P/Invoke and declares the structs,
 * enums and callback delegate types that cross that boundary. Each native call takes an entity
 * handle by reference, and most also take an opaque context pointer and a delegate. Results arrive
 * as arguments of that delegate rather than in the int return value. A handle is filled by one of
 * the connect calls and then passed to query, command, event-registration and disconnect calls;
 * the logger registration is the only entry point without a handle. Every struct uses C#'s default
 * sequential layout, so field order and marshalling attributes define the binary contract with the
 * library.
 */
using System;
using System.Runtime.InteropServices;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    public partial class LECLibraryFacade
    {
        /// <summary>
        /// The version comes back by writing into the caller's LECVersion through the ref
        /// parameter, not through the int return value.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetLibraryVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetLibraryVersion(ref LECVersion libraryVersion);

        /// <summary>
        /// The handle is an in-out ref parameter, so the native side can write into it.
        /// LECEntityHandle is a value type, so keep this exact variable for later calls; a copy
        /// taken before the call would not see those writes. ipAddress is marshalled as a
        /// null-terminated ANSI string, the default CharSet.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECConnectCabinet", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECConnectCabinet(ref LECEntityHandle entityHandle, string ipAddress, int portNumber);

        /// <summary>
        /// Takes the same kind of handle by ref that the connect call filled.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECDisconnectCabinet", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECDisconnectCabinet(ref LECEntityHandle entityHandle);

        /// <summary>
        /// The cabinet data reaches the caller only inside callbackFunction, as a LECCabinetInfo
        /// copied by value. A marshalled delegate is kept alive only for the duration of this call.
        /// If the library invokes it later, the caller must hold a reference to the delegate
        /// instance until it has run, or the garbage collector may reclaim it.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetCabinetInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetCabinetInfo(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECCabinetInfoCallbackType callbackFunction);

        /// <summary>
        /// The callback receives the gateway address only as an IntPtr, so reading it needs Marshal
        /// methods rather than a typed field.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetGatewayAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetGatewayAddress(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECGatewayAddressCallbackType callbackFunction);

        /// <summary>
        /// Every status callback copies both 64-entry arrays of LECCabinetStatus in full, whatever
        /// numberOfErrors holds.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetCabinetStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetCabinetStatus(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECCabinetStatusCallbackType callbackFunction);

        /// <summary>
        /// When the callback fires, the model field of LECDrawerInfo is converted from a native
        /// char pointer into a managed string.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetDrawerInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetDrawerInfo(ref LECEntityHandle drawerEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECDrawerInfoCallbackType callbackFunction);

        /// <summary>
        /// Delivers LECDrawerStatus by value through the callback; see that struct for its byte
        /// layout.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetDrawerStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetDrawerStatus(ref LECEntityHandle drawerEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECDrawerStatusCallbackType callbackFunction);

        /// <summary>
        /// Compartment type is reported as a byte in LECCompartmentInfo.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetCompartmentInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetCompartmentInfo(ref LECEntityHandle compartmentEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECCompartmentInfoCallbackType callbackFunction);

        /// <summary>
        /// Delivers LECCompartmentStatus by value; its bools are one byte each.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetCompartmentStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetCompartmentStatus(ref LECEntityHandle compartmentEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECCompartmentStatusCallbackType callbackFunction);

        /// <summary>
        /// Delivers LECBackplaneInfo, which embeds a further LECEntityHandle by value.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetBackplaneInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetBackplaneInfo(ref LECEntityHandle backplaneEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECBackplaneInfoCallbackType callbackFunction);

        /// <summary>
        /// Delivers LECBackplaneStatus by value through the callback.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetBackplaneStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECGetBackplaneStatus(ref LECEntityHandle backplaneEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECBackplaneStatusCallbackType callbackFunction);

        /// <summary>
        /// The code arrives as a plain uint argument of LECGetEKeyCodeCallbackType.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetEKeyCode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetEKeyCode(ref LECEntityHandle entityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECGetEKeyCodeCallbackType callbackFunction);

        /// <summary>
        /// Like every call that takes LECSetResponseCallbackType, the only reply is a uint
        /// returnCode; nothing else comes back.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetEKeyCode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetEKeyCode(ref LECEntityHandle entityHandle, byte position, uint code, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Same shape as the set call above without the code argument, so only position and the
        /// reply callback are passed.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECLearnEKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECLearnEKey(ref LECEntityHandle entityHandle, byte position, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Each ColourSpec is passed by value as a four-byte union. Side is passed as an int. The
        /// two colour/time pairs are independent arguments.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetLED", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetLED(ref LECEntityHandle entityHandle, byte id, Side side, ColourSpec colour1, byte time1, ColourSpec colour2, byte time2, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// start and end are single bytes, so each is limited to 0 through 255.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetLEDRange", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetLEDRange(ref LECEntityHandle entityHandle, byte start, byte end, Side side, ColourSpec colour1, byte time1, ColourSpec colour2, byte time2, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// leds is a raw pointer, so the caller must place the LED ids in unmanaged or pinned
        /// memory that stays valid for the call. count is a byte, which caps the list at 255
        /// entries.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetLEDs", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECSetLEDs(ref LECEntityHandle entityHandle, IntPtr leds, byte count, Side side, ColourSpec colour1, byte time1, ColourSpec colour2, byte time2, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Takes no arguments beyond the handle; success or failure is visible only in the response
        /// callback's returnCode.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECUnlock", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECUnlock(ref LECEntityHandle entityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Mirrors the unlock call and reports only through the response callback.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECLock", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECLock(ref LECEntityHandle entityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Takes only handle, context and response callback; the stop call below has the identical
        /// signature.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECStartRefillMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECStartRefillMode(ref LECEntityHandle entityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        [DllImport("lec-library_x86.dll", EntryPoint = "LECStopRefillMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECStopRefillMode(ref LECEntityHandle entityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// id is a uint, unlike the byte ids used by the locker calls.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetObjectId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetObjectId(ref LECEntityHandle entityHandle, uint id, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// compartmentType is a uint, so LECCompartmentType values (1 through 6) need an explicit
        /// cast.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetCompartmentType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetCompartmentType(ref LECEntityHandle entityHandle, uint compartmentType, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// The address is passed as a uint.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetCompartmentAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetCompartmentAddress(ref LECEntityHandle entityHandle, uint compartmentAddress, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Carries no payload; the outcome arrives as returnCode.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetNewEKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetNewEKey(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Carries no payload; the outcome arrives as returnCode.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRestartCabinet", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRestartCabinet(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Carries no payload; the outcome arrives as returnCode.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRunDiscovery", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRunDiscovery(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// packetBinary must point to unmanaged or pinned memory holding packetSize bytes. The
        /// callback receives two uints rather than LECUpgradeReturnCode, so comparing against that
        /// enum needs a cast.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECFirmwareUpgrade", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECFirmwareUpgrade(ref LECEntityHandle cabinetEntityHandle, IntPtr packetBinary, uint packetSize, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECUpgradePacketResponseCallbackType callbackFunction);

        /// <summary>
        /// The byte array is marshalled as a pointer to its first element for the duration of the
        /// call. No length is passed with it; LECSystemInfo stores a network address in 4 bytes.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetNetworkConfig", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetNetworkConfig(ref LECEntityHandle cabinetEntityHandle, byte[] networkAddress, uint networkMask, uint networkPort, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// The address is passed as a raw pointer, so the caller must supply memory the native side
        /// can read during the call.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetGatewayAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetGatewayAddress(ref LECEntityHandle cabinetEntityHandle, IntPtr gatewayAddress, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Lockers get their own handle through this call; networkAddress is marshalled as ANSI
        /// like the cabinet connect call.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECConnectLocker", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECConnectLocker(ref LECEntityHandle lockerHandle, string networkAddress, int networkPort);

        [DllImport("lec-library_x86.dll", EntryPoint = "LECDisconnectLocker", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECDisconnectLocker(ref LECEntityHandle lockerHandle);

        /// <summary>
        /// id selects one locker under the handle as a byte. The result arrives as LECLockerStatus,
        /// whose lamp field is a four-byte int.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECGetLockerStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECGetLockerStatus(ref LECEntityHandle lockerHandle, byte id, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECLockerStatusCallbackType callbackFunction);

        /// <summary>
        /// minutes is a byte, so 0 through 255.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetLockerLight", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetLockerLight(ref LECEntityHandle lockerHandle, byte id, byte minutes, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// The lamp state enum is passed as an int.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECSetLockerLamp", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECSetLockerLamp(ref LECEntityHandle lockerHandle, byte id, LECLockerLampState state, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// ticks is a byte, so 0 through 255.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECUnlockLocker", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECUnlockLocker(ref LECEntityHandle lockerHandle, byte id, byte ticks, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECSetResponseCallbackType callbackFunction);

        /// <summary>
        /// Event delegates may be invoked long after this call returns. The caller must hold a
        /// reference to the delegate for as long as events can arrive. Raw codes with no
        /// LECEventCode name still arrive, cast to the enum type.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterBasicEventCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECRegisterBasicEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECBasicEventCallbackType callbackFunction);

        /// <summary>
        /// The serial number is converted from a native ANSI char pointer to a managed string on
        /// each event.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterEKeyInsertedEventCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRegisterEKeyInsertedEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECEKeyInsertedEventCallbackType callbackFunction);

        /// <summary>
        /// The charger state is passed as the enum, which names only values 0 and 1.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterBatteryChargerEventCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRegisterBatteryChargerEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECBatteryChargerEventCallbackType callbackFunction);

        /// <summary>
        /// Receives a single ANSI string per event.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterInfoEventCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NativeLECRegisterInfoEventCallback(ref LECEntityHandle cabinetEntityHandle, System.IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECInfoEventCallbackType callbackFunction);

        /// <summary>
        /// Receives both an LECErrorCode and a message string. Codes 8 and 9 have no enum name.
        /// </summary>
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterErrorEventCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRegisterErrorEventCallback(ref LECEntityHandle cabinetEntityHandle, System.IntPtr context, [MarshalAs(UnmanagedType.FunctionPtr)] LECErrorEventCallbackType callbackFunction);


        //Логгинг, глобальная регистрация 
        [DllImport("lec-library_x86.dll", EntryPoint = "LECRegisterLoggerCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LECRegisterLoggerCallback([MarshalAs(UnmanagedType.FunctionPtr)] LECLoggingCallbackType callbackFunction);

        /// <summary>
        /// Overlays a four-byte WRGB and a uint at offset 0, so both views share the same memory
        /// and the struct is exactly four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct ColourSpec
        {
            /// <summary>
            /// Both fields start at offset 0, so writing either overwrites the other.
            /// </summary>
            [FieldOffset(0)] private WRGB i;
            [FieldOffset(0)] private uint wrgb;

            /// <summary>
            /// A struct constructor must assign every field. i is set to zeros first, then wrgb
            /// overwrites the same four bytes, so the result depends only on c. On little-endian
            /// x86, c = 0x00FF0000 puts 0xFF in the third byte, which WRGB names red.
            /// </summary>
            public ColourSpec(uint c)
            {
                i = new WRGB();
                wrgb = c;
            }
        }

        /// <summary>
        /// With default packing, lecIdentifier is at 0, id at 4, firmwareVersion at 8-10, height at
        /// 12, the two bools at 14 and 15, drawerHandle at 16 (24 bytes), led1 at 40 and leds at
        /// 41, padded to 44 bytes.
        /// </summary>
        public struct LECBackplaneInfo
        {
            public uint lecIdentifier;
            public uint id;
            public LECVersion firmwareVersion;
            public ushort height;
            /// <summary>
            /// I1 makes each bool one byte. The default struct bool marshalling is four bytes,
            /// which would shift every later offset.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)] public bool isIntelligent;
            [MarshalAs(UnmanagedType.I1)] public bool hasLock;
            public LECEntityHandle drawerHandle;
            public byte led1;
            public byte leds;
        }

        /// <summary>
        /// The struct is delivered by value despite the parameter name.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECBackplaneInfoCallbackType(IntPtr contextPtr, uint returnCode,
            LECBackplaneInfo backplaneInfoPtr);

        /// <summary>
        /// Layout: isOpen 0, isLocked 1, wpaState 2, irdaState 3, autoCloseTime 4, wpaCurrent 6,
        /// usageCount 8, for 12 bytes in total.
        /// </summary>
        public struct LECBackplaneStatus
        {
            [MarshalAs(UnmanagedType.I1)] public bool isOpen;
            [MarshalAs(UnmanagedType.I1)] public bool isLocked;
            [MarshalAs(UnmanagedType.I1)] public byte wpaState;
            public byte irdaState;
            public ushort autoCloseTime;
            public ushort wpaCurrent;
            public uint usageCount;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECBackplaneStatusCallbackType(IntPtr contextPtr, uint returnCode,
            LECBackplaneStatus backplaneStatusPtr);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECBasicEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            LECEventCode eventCode);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECBatteryChargerEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            LECBatteryChargerStateCode chargerState);

        public enum LECBatteryChargerStateCode
        {
            LEC_BATTERY_CHARGER_ENABLED,
            LEC_BATTERY_CHARGER_ON
        }

        /// <summary>
        /// Contains the fixed handle array, so each copy of this struct marshals 720 bytes of
        /// handles alone (30 × 24).
        /// </summary>
        public struct LECCabinetInfo
        {
            public uint lecIdentifier;
            public uint cabinetKey;
            public uint id;
            public LECSystemInfo systemInfo;
            public LECVersion firmwareVersion;

            /// <summary>
            /// 5 × 3 × 2 gives 30 slots. ByValArray always copies all 30, regardless of
            /// numberOfBackplaneHandles.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5 * 3 * 2, ArraySubType = UnmanagedType.Struct)]
            public LECEntityHandle[] backplaneHandles;

            /// <summary>
            /// Sits after the array, so its offset depends on the full 30-slot size.
            /// </summary>
            public byte numberOfBackplaneHandles;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECCabinetInfoCallbackType(IntPtr contextPtr, uint returnCode,
            LECCabinetInfo cabInfoPtr);

        /// <summary>
        /// Contains two fixed arrays, so a change to either SizeConst moves numberOfErrors.
        /// </summary>
        public struct LECCabinetStatus
        {
            [MarshalAs(UnmanagedType.I1)] public bool refillMode;
            [MarshalAs(UnmanagedType.I1)] public bool eKeyInserted;
            public byte runState;

            /// <summary>
            /// Always 64 bytes, whatever numberOfErrors says.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] errorCode;

            /// <summary>
            /// Always 64 ushorts (128 bytes), placed after the byte array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public ushort[] errorCount;

            public byte numberOfErrors;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECCabinetStatusCallbackType(IntPtr contextPtr, uint returnCode,
            LECCabinetStatus cabinetStatusPtr);

        /// <summary>
        /// Layout: lecIdentifier 0, id 4, firmwareVersion 8-10, type 11, for 12 bytes in total.
        /// </summary>
        public struct LECCompartmentInfo
        {
            public uint lecIdentifier;
            public uint id;
            public LECVersion firmwareVersion;
            /// <summary>
            /// A byte here, while LECSetCompartmentType takes a uint.
            /// </summary>
            public byte type;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECCompartmentInfoCallbackType(IntPtr contextPtr, uint returnCode,
            LECCompartmentInfo compartmentInfoPtr);

        /// <summary>
        /// Layout: isOpen 0, isLocked 1, magnetVoltage 2, usageCount 4, then the four one-byte
        /// flags at 8 through 11, for 12 bytes in total.
        /// </summary>
        public struct LECCompartmentStatus
        {
            [MarshalAs(UnmanagedType.I1)] public bool isOpen;
            [MarshalAs(UnmanagedType.I1)] public bool isLocked;
            public ushort magnetVoltage;
            public uint usageCount;
            [MarshalAs(UnmanagedType.I1)] public bool magnetOn;
            [MarshalAs(UnmanagedType.I1)] public bool intrusion;
            [MarshalAs(UnmanagedType.I1)] public bool buttonError;
            [MarshalAs(UnmanagedType.I1)] public bool magnetError;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECCompartmentStatusCallbackType(IntPtr contextPtr, uint returnCode,
            LECCompartmentStatus compartmentStatusPtr);

        /// <summary>
        /// Numbering starts at 1, so a zeroed value matches no name. LEC_GR_3_150 is 6.
        /// </summary>
        public enum LECCompartmentType
        {
            LEC_GR_1_75 = 1,
            LEC_GR_2_75,
            LEC_GR_3_75,
            LEC_GR_1_150,
            LEC_GR_2_150,
            LEC_GR_3_150
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECDrawerBatteryEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            LECDrawerBatteryWarningCode batteryWarningCode);

        public enum LECDrawerBatteryWarningCode
        {
            /// <summary>
            /// Numbering starts at 1; LEC_DRAWER_BATTERY_EMPTY is 2.
            /// </summary>
            LEC_DRAWER_BATTERY_LOW = 1,
            LEC_DRAWER_BATTERY_EMPTY
        }


        public struct LECDrawerInfo
        {
            public uint lecIdentifier;
            public uint id;
            public LECVersion firmwareVersion;

            /// <summary>
            /// Marshalled as a char pointer inside the struct, not as inline characters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string model;

            /// <summary>
            /// 51 × 2 gives 102 handle slots of 24 bytes each, always copied in full.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 51 * 2, ArraySubType = UnmanagedType.Struct)]
            public LECEntityHandle[] compartmentHandles;

            public byte numberOfcompartmentHandles;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECDrawerInfoCallbackType(IntPtr contextPtr, uint returnCode,
            LECDrawerInfo drawerInfoPtr);

        /// <summary>
        /// Layout: five one-byte fields at 0 through 4, one padding byte, then batteryVoltage at 6,
        /// for 8 bytes in total.
        /// </summary>
        public struct LECDrawerStatus
        {
            [MarshalAs(UnmanagedType.I1)] public bool sleepMode;
            public byte ledState;
            public byte wpaState;
            public byte irdaState;
            public byte chargerState;
            public ushort batteryVoltage;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECDrawerStatusCallbackType(IntPtr contextPtr, uint returnCode,
            LECDrawerStatus drawerStatusPtr);

        /// <summary>
        /// Delivers the serial number as an ANSI string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECEKeyInsertedEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            string eKeySerialNumber);

        /// <summary>
        /// 24 bytes with default packing: three uints at 0, 4 and 8, then LECSystemInfo at 12.
        /// Because it holds a byte array, it is not blittable, and the marshaller copies it in and
        /// out on every ref call.
        /// </summary>
        public struct LECEntityHandle
        {
            public uint cabinetKey;
            public uint lecIdentifier;
            /// <summary>
            /// A plain uint; comparing it to an enum needs a cast.
            /// </summary>
            public uint type;
            public LECSystemInfo info;
        }

        /// <summary>
        /// UNKNOWN is 0, so default(LECEntityType) is UNKNOWN; LEC_LOCKER is 5.
        /// </summary>
        public enum LECEntityType
        {
            UNKNOWN,
            LEC_CABINET,
            LEC_BACKPLANE,
            LEC_DRAWER,
            LEC_COMPARTMENT,
            LEC_LOCKER
        }


        public enum LECErrorCode
        {
            /// <summary>
            /// Values 0 through 7 run from LEC_ERROR_OK to LEC_ERROR_NO_ROUTE.
            /// </summary>
            LEC_ERROR_OK,
            LEC_ERROR_BUSY,
            LEC_ERROR_INVALID_ARG,
            LEC_ERROR_SOFTWARE,
            LEC_ERROR_STATE,
            LEC_ERROR_TIMEOUT,
            LEC_ERROR_HARDWARE,
            LEC_ERROR_NO_ROUTE,

            /// <summary>
            /// Numbering jumps from 7 to 10 here, then continues by one up to LEC_ERROR_RS485 at
            /// 22.
            /// </summary>
            LEC_ERROR_MSGPACK = 10,
            LEC_ERROR_CANREAD,
            LEC_ERROR_CANPARSE,
            LEC_ERROR_CANPROT,
            LEC_ERROR_CANSEND,
            LEC_ERROR_CANINT,
            LEC_ERROR_LEDS,
            LEC_ERROR_DISCOVERY,
            LEC_ERROR_EEPROM,
            LEC_ERROR_IRDA_DEADLOCK,
            LEC_ERROR_UDP_FRAMING,
            LEC_ERROR_UDP_TX,
            LEC_ERROR_RS485
        }

        /// <summary>
        /// The error code arrives as the enum; unnamed values such as 8 stay as raw numbers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECErrorEventCallbackType(LECEntityHandle entityHandle, System.IntPtr contextPtr,
            LECErrorCode errorCode, string errorMessage);

        /// <summary>
        /// Receives the interface name as an ANSI string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECEthernetConnectedEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            string interfaceName);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECEthernetDisonnectedEventCallbackType(LECEntityHandle entityHandle, IntPtr contextPtr,
            string interfaceName);

        /// <summary>
        /// Values are explicit and not contiguous, so arithmetic on them is unsafe to assume.
        /// </summary>
        public enum LECEventCode
        {
            CompartmentOpenedEvent = 2561,
            CompartmentClosedEvent = 2562,
            CompartmentButtonPressedEvent = 2563,
            CompartmentIntrusionDetectedEvent = 2564,
            DrawerOpenedEvent = 2565,
            DrawerClosedEvent = 2566,
            /// <summary>
            /// 2567 is skipped between DrawerClosedEvent and this entry.
            /// </summary>
            DrawerIntrusionDetectedEvent = 2568,
            DrawerSleepModeEvent = 2569,
            DrawerWakeupEvent = 2570,
            DrawerBatteryWarningEvent = 2571,
            CabinetButtonPressedEvent = 2572,
            CabinetIntrusionDetectedEvent = 2573,
            CabinetEKeyInsertedEvent = 2574,
            CabinetEKeyUnlockEvent = 2575,
            BatteryChargerEvent = 2576,
            EthernetConnectedEvent = 2577,
            EthernetDisconnectedEvent = 2578,
            /// <summary>
            /// InfoEvent and ErrorEvent are far above the 2561-2578 run.
            /// </summary>
            InfoEvent = 2814,
            ErrorEvent = 2815
        }


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECGatewayAddressCallbackType(IntPtr contextPtr, uint returnCode,
            IntPtr gatewayAddress);

        /// <summary>
        /// LEC_SUCCESS is 0 and the others follow in order up to 3.
        /// </summary>
        public enum LECGeneralReturnCode
        {
            LEC_SUCCESS,
            LEC_ERROR_REQUEST_FAILED,
            LEC_ERROR_EXCEPTION_WAS_THROWN,
            LEC_ERROR_TRANSACTION_ALREADY_PENDING
        }

        /// <summary>
        /// The code is a bare uint argument, not a struct.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECGetEKeyCodeCallbackType(IntPtr contextPtr, uint returnCode, uint code);

        /// <summary>
        /// Receives one ANSI string per event.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECInfoEventCallbackType(LECEntityHandle entityHandle, System.IntPtr contextPtr,
            string infoMessage);

        public enum LECIrdaStateCode
        {
            /// <summary>
            /// Starts at 1; LEC_IRDA_RUNNING is 2.
            /// </summary>
            LEC_IRDA_ERROR = 1,
            LEC_IRDA_RUNNING
        }

        public enum LECLockerLampState
        {
            /// <summary>
            /// OFF is 0, so a zeroed LECLockerStatus reads as lamp off.
            /// </summary>
            LECLockerLampState_OFF,
            LECLockerLampState_GREEN,
            LECLockerLampState_RED,
        }

        /// <summary>
        /// Layout: four one-byte bools at 0 through 3, then lamp as a four-byte int at 4, for 8
        /// bytes in total.
        /// </summary>
        public struct LECLockerStatus
        {
            [MarshalAs(UnmanagedType.I1)] public bool locked;
            [MarshalAs(UnmanagedType.I1)] public bool open;
            [MarshalAs(UnmanagedType.I1)] public bool occupied;
            [MarshalAs(UnmanagedType.I1)] public bool light;
            /// <summary>
            /// I4 fixes the enum at four bytes to match the native field.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] public LECLockerLampState lamp;
        }

        /// <summary>
        /// Delivered by value despite the parameter name.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECLockerStatusCallbackType(IntPtr contextPtr, uint returnCode,
            LECLockerStatus lockerStatusPtr);

        /**
         * @brief Callback type used for logger output
         * @param[in] logMessage The formatted logging message
         */
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECLoggingCallbackType(System.String logMessage);

        public enum LECRunStateCode
        {
            /// <summary>
            /// Values run 0 through 3 in declared order.
            /// </summary>
            LEC_RUNSTATE_POWERUP,
            LEC_RUNSTATE_INITIALIZE,
            LEC_RUNSTATE_DISCOVERY,
            LEC_RUNSTATE_NORMAL
        }

        /// <summary>
        /// The reply type shared by every command-style call above; it reports only the context
        /// pointer and a returnCode.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECSetResponseCallbackType(IntPtr contextPtr, uint returnCode);

        /// <summary>
        /// Layout: networkAddress 0-3, networkPort 4, two padding bytes, networkMask 8, for 12
        /// bytes in total.
        /// </summary>
        public struct LECSystemInfo
        {
            /// <summary>
            /// Exactly 4 bytes are always copied; a longer managed array is truncated by the
            /// marshaller, and a shorter one causes an error.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] networkAddress;

            public ushort networkPort;
            public uint networkMask;
        }

        /// <summary>
        /// Both arguments are uints rather than enums.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LECUpgradePacketResponseCallbackType(IntPtr contextPtr, uint upgradeReturnCode,
            uint stageOfCompletion);

        public enum LECUpgradeReturnCode
        {
            /// <summary>
            /// LEC_UPGRADE_SUCCESS is 0, up to LEC_UPGRADE_STARTED at 4.
            /// </summary>
            LEC_UPGRADE_SUCCESS,
            LEC_UPGRADE_BLOCK_SUCCESS,
            LEC_UPGRADE_BLOCK_ERROR,
            LEC_UPGRADE_FAILED,
            LEC_UPGRADE_STARTED
        }

        /// <summary>
        /// Three bytes with no padding of its own, but it forces padding after it when a wider
        /// field follows, as in LECBackplaneInfo.
        /// </summary>
        public struct LECVersion
        {
            public byte major;
            public byte minor;
            public byte patch;
        }

        public enum LECWPStateCode
        {
            /// <summary>
            /// Starts at 1; LEC_WP_ON is 3.
            /// </summary>
            LEC_WP_DISABLED = 1,
            LEC_WP_OFF,
            LEC_WP_ON
        }

        public enum Side
        {
            /// <summary>
            /// Passed as an int; Side_BOTH is 2.
            /// </summary>
            Side_LEFT,
            Side_RIGHT,
            Side_BOTH
        }

        /// <summary>
        /// Byte order is blue, green, red, white from offset 0, so on little-endian hardware blue
        /// is the least significant byte of ColourSpec's uint.
        /// </summary>
        public struct WRGB
        {
            private byte blue;
            private byte green;
            private byte red;
            private byte white;
        }
    }
}
