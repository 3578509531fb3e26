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
        Dialog,
        // Names used by the adapters; each takes the value of the kind it names, so only the ints
        // above are stored.
        MESSAGE = Toaster,
        POPUP = Dialog,
        Prompt = Dialog,
        Display = Toaster,
        General = Toaster,
        Operation = Toaster,
        Error = Dialog,
        Failure = Dialog,
        NotManageable = Dialog,
        UserInterface = Dialog,
        PointerOnReceptacleNotDetectiing = Dialog
    }

    /// <summary>
    /// Stored as an int: Info = 0, Warning = 1, Error = 2.
    /// </summary>
    public enum CustomVendingMessageSeverity
    {
        Info = 0,
        Warning,
        Error,
        // Names used by the adapters; each takes the value of the level it names, so only the ints
        // above are stored.
        INFO = Info,
        Information = Info,
        None = Info,
        ERROR = Error,
        Critical = Error,
        High = Warning,
        KeepStaying = Error
    }
}
