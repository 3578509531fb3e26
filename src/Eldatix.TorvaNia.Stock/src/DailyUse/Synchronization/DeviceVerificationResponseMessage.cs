/*
 * Pairs a verification message with an application version; the shorter constructors leave one or
 * both null.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Synchronization
{
    public class DeviceVerificationResponseMessage
    {
        public DeviceVerificationResponseMessage()
        {
        }

        public DeviceVerificationResponseMessage(string message)
        {
            Message = message;
        }

        public DeviceVerificationResponseMessage(string message, string applicationVersion)
        {
            Message = message;
            ApplicationVersion = applicationVersion;
        }

        public string Message { get; set; }

        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Null parts print as empty text, e.g. message "OK" with no version gives "OK ()".
        /// </summary>
        public override string ToString()
        {
            return Message + " (" + ApplicationVersion + ")";
        }
    }
}
