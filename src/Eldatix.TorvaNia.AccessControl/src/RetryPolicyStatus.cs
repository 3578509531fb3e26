/*
 * Lock result of the retry policy; Unlocked and Locked build a new instance on every access.
 */
namespace Eldatix.TorvaNia.AccessControl
{
	public class RetryPolicyStatus
	{
		public bool IsLocked { get; set; }

		public static RetryPolicyStatus Unlocked => new RetryPolicyStatus { IsLocked = false };

		public static RetryPolicyStatus Locked => new RetryPolicyStatus { IsLocked = true };
	}
}
