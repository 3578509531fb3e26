namespace TorvaNia.VendingMachines.Adapters
{
    /// <summary>
    /// Tells whether the text read from the socket holds a complete reply.
    /// </summary>
    public interface IResponseChecker
    {
        bool IsComplete(string response);
    }
}
