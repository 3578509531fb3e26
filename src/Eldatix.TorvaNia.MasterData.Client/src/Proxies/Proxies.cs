using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.MasterData.Lookups;

namespace Eldatix.TorvaNia.MasterData.Client.Proxies
{
    public class ManufacturerProxy
    {
        public string Id { get; set; }
        public string ManufacturerId { get; set; }
        public string Name { get; set; }
    }

    public class Manufacturer
    {
        public string Id { get; set; }
        public string ManufacturerId { get; set; }
        public string Name { get; set; }
    }

    public class CurrencyProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal? RatioFrom { get; set; }
        public decimal? RatioTo { get; set; }
        public string Position { get; set; }
    }

    public class VendorProxy
    {
        public string Id { get; set; }
        public string VendorId { get; set; }
        public string Name { get; set; }
        public bool IsInternal { get; set; }
        public bool? IsNotificationEnabled { get; set; }
        public string PurchasingCurrencyId { get; set; }
        public string[] NotificationEmails { get; set; }
    }

    public class VendorIntegrationProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public B2BTarget Target { get; set; }
        public string Url { get; set; }
        public IEnumerable<string> Emails { get; set; }
        public string FtpUrl { get; set; }
    }

    public class OrderingVendorProxy
    {
        public string Id { get; set; }
        public string VendorId { get; set; }
        public string Name { get; set; }
    }

    public class NotificationProxy
    {
        public string VendorId { get; set; }
        public string VendorName { get; set; }
        public string StockName { get; set; }
        public string DeviceName { get; set; }
        public string ExternalOrderId { get; set; }
        public string ItemId { get; set; }
        public decimal ScrappedQuantity { get; set; }
    }

    public class ContactPersonProxy
    {
        public string Id { get; set; }
        public string VendorId { get; set; }
    }

    public class AddressInformationProxy
    {
        public string Id { get; set; }
        public string VendorId { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
        public string Comment { get; set; }
    }

    public class SendFormatProxy
    {
        public bool IsUsed { get; set; }
        public bool SendXml { get; set; }
        public bool SendExcel { get; set; }
        public bool SendPdf { get; set; }
        public string ExcelTemplate { get; set; }
        public string PdfTemplate { get; set; }
    }

    public class EmailSendFormatProxy : SendFormatProxy
    {
        public CustomEmailProxy CustomEmail { get; set; }
    }

    public class CustomEmailProxy
    {
        public bool IsActive { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public class ConsignmentInvoicesConfigurationProxy
    {
        public string VendorId { get; set; }
        public string VendorName { get; set; }
        public int Version { get; set; }
        public bool IsSentAutomatically { get; set; }
        public DateTimeOffset? From { get; set; }
        public DateTimeOffset? To { get; set; }
        public VendorIntegrationProxy Integration { get; set; }
        public SendFormatProxy B2BSendFormat { get; set; }
        public SendFormatProxy WebServiceSendFormat { get; set; }
        public SendFormatProxy FtpSendFormat { get; set; }
        public EmailSendFormatProxy EmailSendFormat { get; set; }
    }

    public class VendorMinMaxValueProxy
    {
        public string Id { get; set; }
        public decimal? MinimalValue { get; set; }
        public decimal? MaximalValue { get; set; }
    }

    public class VendorLeadTimesProxy
    {
        public string Id { get; set; }
        public int? LeadTimeInHours { get; set; }
        public int? ServiceLeadTimeInHours { get; set; }
    }

    public class ReportingVendorProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string VendorId { get; set; }
        public VendorLeadTimesProxy LeadTimes { get; set; }
        public CurrencyProxy PurchasingCurrency { get; set; }
    }
}
