namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    /// <summary>
    /// Tells whether the text read from the socket holds a complete telegram.
    /// </summary>
    public interface IResponseChecker
    {
        bool IsComplete(string response);
    }
}
