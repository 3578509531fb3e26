/*
 * Carries the outcome of a driver connect attempt: an IOConnectionError status and a message, set
 * only through the two-argument constructor.
 */
namespace Galrito.CompactTalk.Framework.Drivers
{
    public class IOConnectResult
    {
        public IOConnectResult() { }

        public IOConnectResult(IOConnectionError status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }

        public IOConnectionError Status { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
