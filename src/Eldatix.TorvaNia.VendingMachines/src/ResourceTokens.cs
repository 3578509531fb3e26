/*
 * Message tokens that adapters place in ErrorToken or in custom event messages. Each value is the
 * field's own name; for example, CloseDoorToContinue holds "CloseDoorToContinue".
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    public static class ResourceTokens
    {
        /// <summary>
        /// These are static fields, not constants, so their values are read at run time and cannot
        /// be used as case labels or attribute arguments.
        /// </summary>
        public static string CloseDoorToContinue = nameof(CloseDoorToContinue);
        public static string OpenDoorToContinue = nameof(OpenDoorToContinue);
        public static string CloseDrawerToContinue = nameof(CloseDrawerToContinue);
        public static string CloseCompartmentToContinue = nameof(CloseCompartmentToContinue);
        public static string OpenDrawerWithNumber = nameof(OpenDrawerWithNumber);
        public static string DeviceDoorOpened = nameof(DeviceDoorOpened);
        public static string WaitingDeviceToBeReady = nameof(WaitingDeviceToBeReady);
        public static string DeviceNotReadyWithCode = nameof(DeviceNotReadyWithCode);
        public static string CannotCloseComPort = nameof(CannotCloseComPort);
        public static string FetchingTray = nameof(FetchingTray);
        public static string ReturnToAutomaticMode = nameof(ReturnToAutomaticMode);
        public static string ReturnToRemoteMode = nameof(ReturnToRemoteMode);
        public static string ConnectionLost = nameof(ConnectionLost);
        public static string DeviceNeedsAttention = nameof(DeviceNeedsAttention);
        public static string TrayDoesNotExist = nameof(TrayDoesNotExist);
    }
}
