/*
 * Central catalog entity for a stock item. It holds classification and status fields, vendor and
 * manufacturer data, and navigation collections to its device and location assignments, spare-part
 * and assembly relations, documents, serialized instances, translations and custom field values.
 * Several references come as a string Id and a navigation property, and some also carry an int
 * internal key hidden from serialization by IgnoreDataMember. It implements IAuthorizedEntity with
 * ItemAcl, whose entries are held in Acl.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock
{
	public class Item : Entity, IAuthorizedEntity<ItemAcl>
	{
		public override string Id { get; set; }
		public string Name { get; set; }
		public string ExternalId { get; set; }
		public ItemType Type { get; set; }
		public ItemStatus Status { get; set; }
		public string CatalogId { get; set; }
		public ItemSource? Source { get; set; }
		public ItemClassification Classification { get; set; }

		/// <summary>
		/// Category is linked three ways: an internal key that is not serialized, the public
		/// CategoryId string and the Category navigation.
		/// </summary>
		[IgnoreDataMember]
		public int? CategoryInternalId { get; set; }
		public string CategoryId { get; set; }
		public virtual ItemCategory Category { get; set; }
		public string GtcClassification { get; set; }
		public int? PackageQuantity { get; set; }
		public bool IsQuoted { get; set; }
		public int? CriticalLevel { get; set; }
		public bool IsSerialized { get; set; }

		/// <summary>
		/// Self-reference to another Item, using the same internal key, string Id and navigation
		/// pattern as Category.
		/// </summary>
		[IgnoreDataMember]
		public int? AlternativeItemInternalId { get; set; }
		public string AlternativeItemId { get; set; }
		public virtual Item AlternativeItem { get; set; }

		public VendorItem VendorItem { get; set; }
		public ManufacturerItem ManufacturerItem { get; set; }

		public virtual ICollection<ItemNotification> ItemNotification { get; set; }


		public bool HasServiceCalibration { get; set; }
		public bool IsAssembly { get; set; }
		public virtual ServiceCalibration ServiceCalibration { get; set; }

		public bool HasValueAddedServices { get; set; }
		public ValueAddedServices ValueAddedServices { get; set; }

		/// <summary>
		/// ItemQuantityPreferences holds ItemDeviceAssignment rows, and ItemQuantitySettings holds
		/// ItemLocationAssignment rows.
		/// </summary>
		public virtual ICollection<ItemDeviceAssignment> ItemQuantityPreferences { get; set; }
		public virtual ICollection<ItemLocationAssignment> ItemQuantitySettings { get; set; }
		/// <summary>
		/// SpareParts and MainParts share the SparePartRelation type; likewise, Assemblies and
		/// AssemblyItems share AssemblyItemRelation.
		/// </summary>
		public virtual ICollection<SparePartRelation> SpareParts { get; set; }
		public virtual ICollection<SparePartRelation> MainParts { get; set; }
		public virtual ICollection<Document> Documents { get; set; }
		public UsageCost UsageCost { get; set; }
		public bool HasLoanTime { get; set; }
		public LoanTime LoanTime { get; set; }

		public virtual ICollection<SerializedItemInstance> SerializedItems { get; set; }

		public virtual ICollection<ItemAcl> Acl { get; set; }


		public virtual ICollection<ItemTranslation> Translations { get; set; }

		public virtual ICollection<ServiceListItem> ServiceListItems { get; set; }

		[Obsolete("Usage of Calibration is obsolete. Utilize ServiceCalibration.Type instead.")]
		public virtual ICollection<CalibrationListItem> CalibrationListItems { get; set; }

		public virtual ICollection<AssemblyItemRelation> Assemblies { get; set; }
		public virtual ICollection<AssemblyItemRelation> AssemblyItems { get; set; }

		public virtual ICollection<ItemCustomFieldValue> CustomFieldValues { get; set; }

		public QuantityUnits Units { get; set; }

		public string CustomField1 { get; set; }
		public string CustomField2 { get; set; }
		public string CustomField3 { get; set; }

		public string GLAccount { get; set; }
		public decimal? StandardCost { get; set; }

		//WMS Start

		public bool HasSpecialHandling { get; set; }
		public bool HasReturnDuringPick { get; set; }

		public bool HasLotNumbersTracking { get; set; }

		//WMS End

		public override string ToString()
		{
			// Formats as Item(id=...,name=...), for example Item(id=42,name=Gloves). Null fields
			// concatenate as empty text.
			return "Item(id=" + Id + ",name=" + Name + ")";
		}
	}
}
