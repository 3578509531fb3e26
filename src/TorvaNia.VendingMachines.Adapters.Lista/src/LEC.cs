/*
 * Declares the lec.dll calls for opening a port, locking, unlocking and querying units, plus
 * numeric result constants and a mapping from native error numbers to text. Each unit call takes
 * the handle returned by Open and an address, and most also take a byte id. Success comes back as
 * a bool, and values are written through ref parameters or class parameters. Imports marked
 * SetLastError keep the native error number, so a caller can read it and turn it into text with
 * GetErrorString.
 */
using System.Runtime.InteropServices;

namespace TorvaNia.VendingMachines.Adapters.Lista
{
    internal class LEC
    {
        public const uint INVALID_HANDLE = uint.MaxValue;

        /// <summary>
        /// System-level codes. The adapter compares only OK, against Status.System. These values
        /// overlap with the unit codes below, so a value's meaning depends on which field it was
        /// read from.
        /// </summary>
        public const uint OK = 1U;

        public const uint UNIT_COM_ERR = 2U;

        public const uint POWER_DOWN = 3U;

        public const uint EMERGENCY_OPEN = 4U;

        public const uint REFILL_MODE = 5U;

        public const uint BUTTON_FAIL = 6U;

        public const uint MAGNET_VOLTAGE_FAIL = 7U;

        public const uint EEPROM_FAIL = 8U;

        /// <summary>
        /// Unit-state codes, compared against Status.Unit. The adapter treats OPENED as open and
        /// LOCKED as locked. Any other unit value counts as neither.
        /// </summary>
        public const uint LOCKED = 1U;

        public const uint UNLOCKED = 2U;

        public const uint OPENED = 3U;

        public const uint INTRUSION = 4U;

        public const uint FAIL = 255U;

        /// <summary>
        /// GetErrorString returns this same constant for 170, and TryCommand compares
        /// UnlockResult.Error against it to detect a busy unit. Its text and the switch must stay
        /// in step.
        /// </summary>
        public const string ErrorBusy = "Busy";

        [DllImport("lec.dll", EntryPoint = "LECGetDllVersion", SetLastError = true)]
        public static extern bool GetDllVersion(LEC.DLLVERSION dvi);

        /// <summary>
        /// Unlike the other imports, this one is declared without SetLastError, so the native error
        /// number is not kept after this call.
        /// </summary>
        [DllImport("lec.dll", EntryPoint = "LECConvertAddress")]
        public static extern uint ConvertAddress(string address);

        [DllImport("lec.dll", EntryPoint = "LECOpen", SetLastError = true)]
        public static extern uint Open(uint port);

        [DllImport("lec.dll", EntryPoint = "LECClose", SetLastError = true)]
        public static extern bool Close(uint handle);

        [DllImport("lec.dll", EntryPoint = "LECLock", SetLastError = true)]
        public static extern bool Lock(uint handle, uint address, byte id);

        [DllImport("lec.dll", EntryPoint = "LECUnlock", SetLastError = true)]
        public static extern bool Unlock(uint handle, uint address, byte id);

        [DllImport("lec.dll", EntryPoint = "LECEnableRefillMode", SetLastError = true)]
        public static extern bool EnableRefillMode(uint handle, uint address);

        [DllImport("lec.dll", EntryPoint = "LECLearnEmergencyKey", SetLastError = true)]
        public static extern bool LearnEmergencyKey(uint handle, uint address);

        /// <summary>
        /// STATUS is a class, so it is passed to native code as a pointer to its fields, and
        /// results come back through it rather than through ref.
        /// </summary>
        [DllImport("lec.dll", EntryPoint = "LECGetStatus", SetLastError = true)]
        public static extern bool GetStatus(uint handle, uint address, byte id, LEC.STATUS status);

        [DllImport("lec.dll", EntryPoint = "LECGetVersion", SetLastError = true)]
        public static extern bool GetVersion(uint handle, uint address, byte id, ref uint version);

        [DllImport("lec.dll", EntryPoint = "LECGetUsageCount", SetLastError = true)]
        public static extern bool GetUsageCount(uint handle, uint address, byte id, ref uint count);

        [DllImport("lec.dll", EntryPoint = "LECGetNumUnits", SetLastError = true)]
        public static extern bool GetNumUnits(uint handle, uint address, ref uint units);

        [DllImport("lec.dll", EntryPoint = "LECGetMagnetVoltage", SetLastError = true)]
        public static extern bool GetMagnetVoltage(uint handle, uint address, byte id, ref uint voltage);

        [DllImport("lec.dll", EntryPoint = "LECGetMagnetCurrent", SetLastError = true)]
        public static extern bool GetMagnetCurrent(uint handle, uint address, byte id, ref uint current);

        [DllImport("lec.dll", EntryPoint = "LECGetButtonState", SetLastError = true)]
        public static extern bool GetButtonState(uint handle, uint address, byte id, ref uint state);

        [DllImport("lec.dll", EntryPoint = "LECGetCompartmentSize", SetLastError = true)]
        public static extern bool GetCompartmentSize(uint handle, uint address, byte id, ref uint size);

        [DllImport("lec.dll", EntryPoint = "LECGetDrawerSize", SetLastError = true)]
        public static extern bool GetDrawerSize(uint handle, uint address, byte id, ref uint size);

        [DllImport("lec.dll", EntryPoint = "LECGetAutoLockTime", SetLastError = true)]
        public static extern bool GetAutoLockTime(uint handle, uint address, ref uint seconds);

        [DllImport("lec.dll", EntryPoint = "LECGetAutoLockTimeEx", SetLastError = true)]
        public static extern bool GetAutoLockTimeEx(uint handle, uint address, byte id, ref uint seconds);

        [DllImport("lec.dll", EntryPoint = "LECGetLPCMode", SetLastError = true)]
        public static extern bool GetLPCMode(uint handle, uint address, ref uint mode);

        [DllImport("lec.dll", EntryPoint = "LECGetLDCMode", SetLastError = true)]
        public static extern bool GetLDCMode(uint handle, uint address, ref uint mode);

        /// <summary>
        /// Maps a native error number to display text. Any number not listed, including 0, falls to
        /// "Unknown Error". 1609 and 1610 give the same text, and 170 returns ErrorBusy so callers
        /// can compare against the constant.
        /// </summary>
        public static string GetErrorString(int err)
        {
            switch (err)
            {
                case 2:
                    return "No Such COM Port";
                case 4:
                    return "Too Many Open Files";
                case 5:
                    return "COM Port in Use";
                case 6:
                    return "Invalid Handle";
                case 22:
                    return "Bad Command";
                case 23:
                    return "CRC Error";
                case 29:
                    return "Write Fault";
                case 30:
                    return "Read Fault";
                case 87:
                    return "Invalid Parameter";
                case 120:
                    return "Not Implemented";
                case 170:
                    return ErrorBusy;
                case 1460:
                    return "Timeout";
                case 1609:
                    return "Bad COM Port Configuration";
                case 1610:
                    return "Bad COM Port Configuration";
                default:
                    return "Unknown Error";
            }
        }

        /// <summary>
        /// Under LayoutKind.Sequential the field order is the native layout. Reordering or adding
        /// fields changes what the native side reads and writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DLLVERSION
        {
            public uint Major;

            public uint Minor;
        }

        /// <summary>
        /// The same layout rule applies: System, Pending and Unit must stay in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class STATUS
        {
            public uint System;

            public uint Pending;

            public uint Unit;
        }
    }
}
