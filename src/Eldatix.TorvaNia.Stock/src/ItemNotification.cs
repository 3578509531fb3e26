/*
 * Per-item notification configuration. ItemNotificationType names event kinds as display strings,
 * ItemNotificationSetting holds email and notification flags with a message, and ItemNotification
 * keeps one setting per event plus recipient addresses, linked to its Item.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemNotificationType
	{
		public const string Pick = "Pick";
		public const string Return = "Return";
		public const string Restock = "Restock";
		public const string Purchase = "Purchase";
		/// <summary>
		/// Several constants contain spaces, so they differ from their member names; for example,
		/// PickForService is "Pick For Service".
		/// </summary>
		public const string GoodsReceived = "Goods Received";
		public const string Scrap = "Scrap";
		public const string PickForService = "Pick For Service";
		public const string RestockFromService = "Restock From Service";
		public const string LoanTime = "Loan Time";
		public const string CriticalQuantity = "Critical Quantity";
	}

	public class ItemNotificationSetting
	{
		public bool IsEmail { get; set; }
		public bool IsNotification { get; set; }
		public string NotificationMessage { get; set; }
	}

	public class ItemNotification : Entity
	{
		public ItemNotificationSetting Pick { get; set; }
		public ItemNotificationSetting Return { get; set; }
		public ItemNotificationSetting Purchase { get; set; }
		public ItemNotificationSetting GoodsReceived { get; set; }
		public ItemNotificationSetting Scrap { get; set; }
		public ItemNotificationSetting PickForService { get; set; }
		public ItemNotificationSetting RestockFromService { get; set; }
		public ItemNotificationSetting Inventory { get; set; }
		public ItemNotificationSetting LoanTime { get; set; }
		public ItemNotificationSetting CriticalQuantity { get; set; }
		/// <summary>
		/// Recipients are held in one string, not a collection.
		/// </summary>
		public string RecipientsAddress { get; set; }
		public ItemNotificationSetting CommentOnPickReturnRestock { get; set; }

		/// <summary>
		/// Linked to Item by an internal key kept out of serialization, plus a navigation property
		/// and the string ItemId.
		/// </summary>
		[IgnoreDataMember]
		public int ItemInternalId { get; set; }
		public virtual Item Item { get; set; }
		public string ItemId { get; set; }
	}
}
