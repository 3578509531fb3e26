using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Unlike the other InternalId fields in these models, TranslationEntryInternalId has no
	/// IgnoreDataMember, so it is serialized.
	/// </summary>
	public abstract class PurchaseItemTranslationBase : Entity
	{
		/// <summary>
		/// InternalId of the TranslationEntry that describes the translations of this POI. Not exposed to the UI.
		/// </summary>
		public int TranslationEntryInternalId { get; set; }

		/// <summary>
		/// The Translation entry of this POI
		/// </summary>
		public virtual TranslationEntry TranslationEntry { get; set; }
	}
}
