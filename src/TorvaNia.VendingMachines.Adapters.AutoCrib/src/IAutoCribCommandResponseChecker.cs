namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    /// <summary>
    /// Tells whether the text read for a command holds its complete reply.
    /// </summary>
    public interface IAutoCribCommandResponseChecker
    {
        bool IsComplete(string command, string response);
    }
}
