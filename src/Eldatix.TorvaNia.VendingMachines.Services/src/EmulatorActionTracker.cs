namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// Tracks extra information about a vending machine emulator action.
    /// </summary>
    internal class EmulatorActionTracker
    {
        /// <summary>
        /// Starts false, while AllowResponse starts true, so a new tracker allows a response before
        /// any action has been recorded on it.
        /// </summary>
        public bool InAction { get; set; }

        /// <summary>
        /// Flag which indicates, cloud can ignore Vending machine response and start listening for another start
        /// Reason for this flag is if a take item request is sent to Vending machine back to back.
        /// e.g. Close/Open -> Close/Open/pick -> Close/Open/pick
        /// In the above Back to back pick scenario, we need immediate respone to close the machine of the last request.
        /// If the response does not come in time, cloud may goes to infinity locked state waiting for a response to close the machine
        /// </summary>
        public bool AllowResponse { get; set; } = true;
    }
}
