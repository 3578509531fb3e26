namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    internal partial class Commands
    {
        /// <summary>
        /// Module state ("fw" of the state message): 1000 ready (idle), 5555 sleeping; -1 when no
        /// state was read.
        /// </summary>
        public enum ModuleStateCmd
        {
            UnSpecified = -1,
            Idle = 1000,
            Sleep = 5555,
        }

        /// <summary>
        /// Result of the last module command ("cmderr" of the state message); above 0 is an error.
        /// </summary>
        public enum ModuleCommandReturn
        {
            OperationSuccessful = 0,
        }
    }

    /// <summary>
    /// The module states as numbers, for comparison with StatusRec.State.
    /// </summary>
    internal static class LANTARIO_SN_State
    {
        public const int Idle = (int)Commands.ModuleStateCmd.Idle;
        public const int Sleep = (int)Commands.ModuleStateCmd.Sleep;
    }

    /// <summary>
    /// Bits of the input word of the state message.
    /// </summary>
    [System.Flags]
    internal enum InputState
    {
        None = 0,
        Door = 1,
        Rolo = 2,
    }
}
