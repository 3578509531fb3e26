namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    /// <summary>
    /// Tells whether the text read for a command holds its complete reply.
    /// </summary>
    public interface IResponseChecker
    {
        bool IsComplete(string response);
    }
}
