using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Purchase
{
	public class ScheduledScriptAcl : Acl
	{
		/// <summary>
		/// Id of the scheduled script
		/// </summary>
		public string ScheduledScriptId { get; set; }

		/// <summary>
		/// Id of the scheduled script
		/// </summary>
		public int InternalScheduledScriptId { get; set; }

		/// <summary>
		/// Navigation property for the script
		/// </summary>
		public ScheduledScript ScheduledScript { get; set; }

		/// <summary>
		/// Identity of the entity that the ACL-entry governs
		/// </summary>
		public override string EntityId
		{
			// Uses the string ScheduledScriptId, not InternalScheduledScriptId, so EntityId is
			// null until that string is set.
			get { return ScheduledScriptId; }
		}
	}
}
