/*
 * Gathers what ordering needs about an item. This covers its identity and classification, state
 * and capability flags, vendor and manufacturer ids with order codes and bar code, package
 * quantities, net and gross piece prices, dispense and purchase units each paired with a ratio,
 * service and value-added service codes, and custom field values. Classification here is a string,
 * not the ItemClassification enum that other views use. Prices, package quantities, units and
 * ratios are nullable, so a missing value stays distinct from zero.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class OrderingItemInfoView
    {
        public String Id { get; set; }
        public String ExternalId { get; set; }
        public String Name { get; set; }
        public String Classification { get; set; }

        public String GtcClassification { get; set; }
        public String CategoryId { get; set; }
        public Boolean IsDurable { get; set; }
        public Boolean IsReleasedOrPhaseIn { get; set; }
        public Boolean IsOutgoingOrPhaseOut { get; set; }

        public Boolean IsAssembly { get; set; }
        public Boolean IsQuoted { get; set; }
        public Boolean IsSerialized { get; set; }
        public Boolean HasServiceCalibration { get; set; }

        public String VendorId { get; set; }
        public String ManufacturerId { get; set; }
        public Int32? DispensePackageQuantity { get; set; }
        public Int32? PurchasePackageQuantity { get; set; }
        public Decimal? PricePerPiece { get; set; }
        public Decimal? GrossPricePerPiece { get; set; }
        public String OrderCode { get; set; }
        public String ManufacturerOrderCode { get; set; }
        public String BarCode { get; set; }
        public UnitOfMeasure? DispenseUnit { get; set; }
        /// <summary>
        /// DispenseUnitRatio belongs to DispenseUnit and PurchaseUnitRatio to PurchaseUnit, and
        /// each can be null independently of its unit.
        /// </summary>
        public Int32? DispenseUnitRatio { get; set; }
        public UnitOfMeasure? PurchaseUnit { get; set; }
        public Int32? PurchaseUnitRatio { get; set; }

        public String ServiceCode { get; set; }
        public Decimal? ServicePrice { get; set; }

        public Int32? MinQuantityForService { get; set; }
        public Boolean HasValueAddedServices { get; set; }
        public String VASCode { get; set; }
        public String VASTypeCode { get; set; }
        public String VASContent { get; set; }

        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
