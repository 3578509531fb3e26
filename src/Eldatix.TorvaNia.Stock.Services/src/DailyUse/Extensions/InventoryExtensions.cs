/*
 * Builds one InventoryUpdate event for an inventory transaction on an item at a device. It
 * flattens the device, stock, item, vendor, manufacturer, location and custom-field data into a
 * single InventoryEvent. The caller passes in views and settings it has already loaded and the
 * three quantities. The method reads the user's identity from the current thread principal, stamps
 * a new id and the UTC time, and returns the event after legacy custom fields are filled.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	/// <summary>
	/// Internal helper that turns the loaded transaction context into an event object.
	/// </summary>
	internal static class InventoryExtensions
	{
		/// <summary>
		/// Preconditions: item.CustomerId must have a value, because .Value throws otherwise.
		/// itemDeviceAssignment (with its Device, Device.Stock, Item, Item.Translations and
		/// Item.CustomFieldValues), itemLocationAssignment and settings are dereferenced without
		/// null checks. vendorSettings, manufacturerSettings and serialNumber may be null.
		/// </summary>
		public static InventoryEvent CreateInventoryEvent(this InventoryItemAssignment item, string transactionId, Inventory inventory,
			ItemLocationAssignmentView itemLocationAssignment, ItemDeviceAssignmentView itemDeviceAssignment,
			VendorSettings vendorSettings, ManufacturerSettings manufacturerSettings, SettingsView settings,
			IReadOnlyDictionary<string, CustomFieldView> customFields,
			int quantityExpected, int quantityBeforeTransaction, int quantityCurrent, string lotNumber, string serialNumber = null)
		{
			// Identity comes from Thread.CurrentPrincipal, so this must run on the thread that
			// carries the caller's principal. Id is a new GUID on every call, so several events
			// for one transaction differ by Id but share TransactionId. For currency, the vendor
			// value wins; with vendorSettings null, PurchaseCurrency2 falls back to
			// settings.Currency. The method returns whatever FillLegacyCustomFields returns for
			// the built object.
			var inventoryEvent = new InventoryEvent
			{
				Username = Thread.CurrentPrincipal.GetUserName(),
				UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
				UserGroupName = Thread.CurrentPrincipal.GetRole(),
				Id = Guid.NewGuid().ToString(),
				Type = Events.Contracts.EventType.InventoryUpdate,
				CustomerId = item.CustomerId.Value,
				StockId = itemDeviceAssignment.Device.StockId,
				StockName = itemDeviceAssignment.Device.Stock.Name,
				DeviceId = itemDeviceAssignment.DeviceId,
				DeviceName = itemDeviceAssignment.Device.Name,
				VendorId = itemDeviceAssignment.Item.VendorItem?.VendorId,
				VendorBusinessId = vendorSettings?.VendorId,
				VendorName = vendorSettings?.Name,
				ManufacturerId = itemDeviceAssignment.Item.ManufacturerItem?.ManufacturerId,
				ManufacturerBusinessId = manufacturerSettings?.ManufacturerId,
				ManufacturerName = manufacturerSettings?.Name,
				ManufacturerItemId = itemDeviceAssignment.Item.ManufacturerItem?.OrderCode,
				ItemId = itemDeviceAssignment.ItemId,
				ItemExternalId = itemDeviceAssignment.ItemExternalId,
				ItemName = itemDeviceAssignment.Item.Name,
				ItemTranslations = itemDeviceAssignment.Item.Translations.GetTranslationUnits(),
				ItemType = (int)itemDeviceAssignment.Item.Type,
				ItemTypeText = itemDeviceAssignment.Item.Type.ToString(),
				ItemOwnClassification = itemDeviceAssignment.Item.Classification.ToString(),
				OrderCode = itemDeviceAssignment.Item.VendorItem?.OrderCode,
				SerialNumber = serialNumber,
				CategoryId = itemDeviceAssignment.Item.CategoryId,
				CategoryName = itemDeviceAssignment.Item.Category?.Name,
				CategoryPath = itemDeviceAssignment.Item.Category?.CreateCategoryPath(),
				GLAccount = itemDeviceAssignment.Item.GLAccount,
				LeadTimeInDays = itemDeviceAssignment.Item.VendorItem?.LeadTime.CalculateNumberOfDays(),
				ServiceLeadTimeInDays = itemDeviceAssignment.Item.ServiceCalibration?.LeadTime.CalculateNumberOfDays(),
				MinQuantityForService = itemDeviceAssignment.Item.ServiceCalibration?.MinQuantityForService,
				Quantity = quantityCurrent,
				ExpectedQuantity = quantityExpected,
				QuantityBeforeTransaction = quantityBeforeTransaction,
				Reason = item.Reason,
				StandardCost = itemDeviceAssignment.Item.StandardCost,
				UnitOfMeasure = itemDeviceAssignment.Item.Units?.DispenseUnit?.ToString(),
				PurchasePackageQuantity = itemDeviceAssignment.Item.VendorItem?.PurchasePackageQuantity,
				PurchasePricePerPiece2 = itemDeviceAssignment.Item.VendorItem?.PricePerPiece,
				PurchaseGrossPricePerPiece2 = itemDeviceAssignment.Item.VendorItem?.GrossPricePerPiece,
				PurchaseUnitOfMeasure2 = itemDeviceAssignment.Item.Units?.PurchaseUnit?.ToString(),
				PurchaseCurrency2 = vendorSettings?.Currency ?? settings.Currency,
				PurchaseCurrencyPosition2 = vendorSettings?.CurrencyPosition?.ToString() ?? settings.CurrencyPosition,
				IsConsignment = itemDeviceAssignment.IsConsignment,
				IsAssembly = itemDeviceAssignment.Item.IsAssembly,
				IsSerialized = itemDeviceAssignment.Item.IsSerialized,
				LotNumber = lotNumber,
				Severity = Events.Contracts.EventSeverity.Information,
				StockLocationId = itemLocationAssignment.LocationId,
				StockLocationName = itemLocationAssignment.Location?.DisplayName,
				StockLocationRule = itemLocationAssignment.Rule.GetName(),
				TimeStamp = DateTimeOffset.UtcNow,
				TransactionId = transactionId,
				ExtraFields = itemDeviceAssignment.Item.CustomFieldValues.ToDictionary(customFields, false)
		}.FillLegacyCustomFields(itemDeviceAssignment.Item.CustomFieldValues, customFields);

			return inventoryEvent;
		}
	}
}
