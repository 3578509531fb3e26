/*
 * Immutable outcome of a device synchronization, built only through the four factory methods
 * because the constructor is private. A result can carry a reason text, often a verification
 * message, and the Is...StatusCode properties classify it by comparing Reason with fixed strings,
 * case-sensitively.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Synchronization
{
    public sealed class DeviceSynchronizationResult
    {
        private DeviceSynchronizationResult(
            bool isSuccessStatusCode,
            bool isVerificationError,
            string reason,
            string applicationVersion)
        {
            IsSuccessStatusCode = isSuccessStatusCode;
            IsVerificationError = isVerificationError;
            Reason = reason;
            ApplicationVersion = applicationVersion;
        }

        public bool IsSuccessStatusCode { get; }

        public bool IsVerificationError { get; }

        public string Reason { get; }

        public string ApplicationVersion { get; }

        /// <summary>
        /// Only this check also requires success; the checks below look at Reason alone, so they
        /// can be true for a success or a failure.
        /// </summary>
        public bool IsDeviceDeletedStatusCode => IsSuccessStatusCode && Reason == "DeviceIsDeleted";

        public bool IsVersionMismatchStatusCode => Reason == "VersionMismatch";

        public bool IsNotFoundStatusCode => Reason == "NotFound";

        public bool IsCustomerDisabledStatusCode => Reason == "DeviceCustomerIsDisabled";

        public bool IsDeviceDoesNotExistStatusCode => Reason == "DeviceDoesNotExist";

        /// <summary>
        /// Plain failure with the given reason; IsVerificationError stays false and
        /// ApplicationVersion null.
        /// </summary>
        public static DeviceSynchronizationResult CreateFailure(string reason)
        {
            return new DeviceSynchronizationResult(
                false,
                false,
                reason,
                null);
        }

        /// <summary>
        /// Marks a verification failure and copies the message as Reason along with the application
        /// version; a null result throws NullReferenceException.
        /// </summary>
        public static DeviceSynchronizationResult CreateFailure(DeviceVerificationResponseMessage result)
        {
            return new DeviceSynchronizationResult(
                false,
                true,
                result.Message,
                result.ApplicationVersion);
        }

        /// <summary>
        /// Reason stays null, so none of the reason checks match.
        /// </summary>
        public static DeviceSynchronizationResult CreateSuccess()
        {
            return new DeviceSynchronizationResult(
                true,
                false,
                null,
                null);
        }

        /// <summary>
        /// Keeps the verification message as Reason, so a success whose message is
        /// "DeviceIsDeleted" reports IsDeviceDeletedStatusCode.
        /// </summary>
        public static DeviceSynchronizationResult CreateSuccess(DeviceVerificationResponseMessage result)
        {
            return new DeviceSynchronizationResult(
                true,
                false,
                result.Message,
                result.ApplicationVersion);
        }

        /// <summary>
        /// Example: a failure with reason "NotFound" prints "IsSuccessStatusCode:False with reason:
        /// NotFound"; a null reason prints nothing after the final colon.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(IsSuccessStatusCode)}:{IsSuccessStatusCode} with reason: {Reason}";
        }
    }
}
