namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Stored as its int in CustomVendingMachineMessage.Type: Toaster = 0, Dialog = 1.
    /// </summary>
    public enum CustomVendingMessageType
    {
        /// <summary>
        /// Toaster type message. Usually non-interactive, with timeout.
        /// </summary>
        Toaster = 0,
        /// <summary>
        /// Dialog type message. Usually interactive popup message, without timeout.
        /// </summary>
        Dialog
    }

    /// <summary>
    /// Stored as an int: Info = 0, Warning = 1, Error = 2.
    /// </summary>
    public enum CustomVendingMessageSeverity
    {
        Info = 0,
        Warning,
        Error
    }
}
