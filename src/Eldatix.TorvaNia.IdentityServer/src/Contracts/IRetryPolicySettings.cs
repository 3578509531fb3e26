/*
 * Per-customer login lockout policy. Its limits are nullable and may be unset.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IRetryPolicySettings
    {
        bool RetryPolicyForLogin { get; }
        int? MaxNumberOfLoginAttempts { get; }
        int? ResetPeriod { get; }
    }
}
