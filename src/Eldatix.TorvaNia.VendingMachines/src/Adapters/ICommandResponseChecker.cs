namespace TorvaNia.VendingMachines.Adapters
{
    /// <summary>
    /// Tells whether the text read for a command holds its complete reply.
    /// </summary>
    public interface ICommandResponseChecker
    {
        bool IsComplete(string command, string response);
    }
}
