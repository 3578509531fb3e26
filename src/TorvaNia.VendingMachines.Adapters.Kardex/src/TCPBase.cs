namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    /// <summary>
    /// The shared lift TCP base with the Kardex JMIF command builder; Responses is the reply text.
    /// </summary>
    internal abstract class TCPBase : TCPBase<KardexCommandBuilder>
    {
        public string Responses => ResponsesText;
    }
}
