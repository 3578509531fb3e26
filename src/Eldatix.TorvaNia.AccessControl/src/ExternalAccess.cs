/*
 * A disabled flag and an optional AllowedUntil time, plus the constant user id SupportUserId.
 */
using System;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ExternalAccess
	{
		public const string SupportUserId = "AccessControl.User.Support";

		public bool IsDisabled { get; set; }

		public DateTimeOffset? AllowedUntil { get; set; }
	}
}
