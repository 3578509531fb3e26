/*
 * Reads and writes master data (manufacturers, currencies, vendors, addresses, contact persons)
 * over OData against the administration service's MasterData endpoint, turning each returned entry
 * into a proxy object. Almost every call goes through one lazily built ODataClient.
 * Ordering-vendor lookups and notifications instead use a plain HttpClient with a bearer token,
 * created per call and disposed afterwards. Hand-built query strings pass every caller-supplied
 * value through EscapeODataString before it is placed inside quotes. Single-entity lookups
 * re-check the returned key against the requested one and return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.OData;
using Eldatix.TorvaNia.MasterData.Client.Extensions;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.MasterData.Lookups;
using Eldatix.TorvaNia.Security;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Constants;
using IdentityModel.Client;

namespace Eldatix.TorvaNia.MasterData.Client
{
    public class MasterDataClient : IMasterDataClient
    {
        /// <summary>
        /// Built on first access rather than in the constructor, so the customer id read from
        /// Thread.CurrentPrincipal is the one present at the first call, and it stays fixed for
        /// this instance's lifetime. Lazy&lt;T&gt; with the default mode runs the factory only
        /// once, even under concurrent first access.
        /// </summary>
        private readonly Lazy<ODataClient> _masterDataClientLazy;

        private ODataClient _masterDataClient => _masterDataClientLazy.Value;

        internal MasterDataClient()
        {
            _masterDataClientLazy = new Lazy<ODataClient>(() => GetODataClient());
        }
        
        public async Task<ManufacturerProxy> GetManufacturerAsync(string manufacturerId)
        {
            return await GetManufacturerByIdAsync(manufacturerId);
        }

        public async Task<ManufacturerProxy> GetManufacturerByBusinessIdAsync(string manufacturerId)
        {
            return await GetManufacturerByIdAsync(null, manufacturerId);
        }

        /// <summary>
        /// Serves both public lookups. A non-blank manufacturerId replaces the Id filter, so the
        /// business id wins when both are given. When only manufacturerId is passed, id is null,
        /// EscapeODataString turns it into an empty string, and that first filter is thrown away.
        /// </summary>
        private async Task<ManufacturerProxy> GetManufacturerByIdAsync(string id, string manufacturerId = null)
        {
            var filter = $@"Id eq '{EscapeODataString(id)}'";
            if (!string.IsNullOrWhiteSpace(manufacturerId))
            {
                filter = $@"ManufacturerId eq '{EscapeODataString(manufacturerId)}'";
            }

            var odataManufacturer = await _masterDataClient.Client.FindEntryAsync($"Manufacturers?$select=Id,ManufacturerId,Name&$filter={filter}");

            // An entry whose key is not exactly (ordinal, case-sensitive) the requested value is
            // dropped, so the caller gets null instead of a near match.
            if (odataManufacturer != null && ((!string.IsNullOrWhiteSpace(id) && (string) odataManufacturer["Id"] != id)
                                              || (!string.IsNullOrWhiteSpace(manufacturerId) && (string) odataManufacturer["ManufacturerId"] != manufacturerId)))
            {
                odataManufacturer = null;
            }

            var manufacturer = odataManufacturer != null
                ? new ManufacturerProxy
                {
                    Id = (string) odataManufacturer["Id"],
                    Name = (string) odataManufacturer["Name"],
                    ManufacturerId = (string) odataManufacturer["ManufacturerId"]
                }
                : null;

            return manufacturer;
        }

        /// <summary>
        /// Compares both sides in upper case, so "eur" becomes 'EUR' and matches a stored "Eur". A
        /// null name escapes to '' and looks for an empty name.
        /// </summary>
        public async Task<CurrencyProxy> GetCurrencyByNameAsync(string name)
        {
            var filter = $@"Currencies?$select=Id,Name&$filter=toupper(Name) eq '{EscapeODataString(name?.ToUpper())}'";

            var odataCurrency = await _masterDataClient.Client.FindEntryAsync(filter);

            var currency = odataCurrency != null
                ? new CurrencyProxy
                {
                    Id = (string) odataCurrency["Id"],
                    Name = (string) odataCurrency["Name"]
                }
                : null;

            return currency;
        }

        /// <summary>
        /// The projection is deferred: entries are only turned into proxies when the caller
        /// enumerates the result, and again on each enumeration.
        /// </summary>
        public async Task<IEnumerable<CurrencyProxy>> GetCurrenciesAsync()
        {
            var data = await _masterDataClient.Client
                .For("Currency")
                .Select("Id", "Name", "ConversionRatioFrom", "ConversionRatioTo", "Position")
                .FindEntriesAsync();

            return data.Select(entry => new CurrencyProxy
            {
                Id = entry["Id"]?.ToString(),
                Name = entry["Name"]?.ToString(),
                RatioFrom = entry.AsDecimal("ConversionRatioFrom"),
                RatioTo = entry.AsDecimal("ConversionRatioTo"),
                Position = entry["Position"].ToString()
            });
        }

        /// <summary>
        /// Calls the server-side GetAllCurrencies function bound to Currency, keeping only Id and
        /// Name; ratios and Position stay unset.
        /// </summary>
        public async Task<IEnumerable<CurrencyProxy>> GetAllCurrenciesAsync()
        {
            var data = await _masterDataClient.Client.For("Currency")
                .Function("GetAllCurrencies")
                .Select(nameof(CurrencyProxy.Id), nameof(CurrencyProxy.Name))
                .FindEntriesAsync();

            return data.Select(entry =>
            {
                var currency = new CurrencyProxy()
                {
                    Id = entry["Id"]?.ToString(),
                    Name = entry["Name"]?.ToString()
                };

                return currency;
            });
        }

        public async Task<VendorProxy> GetVendorAsync(string vendorId, bool? isInternal)
        {
            // bool.ToString() gives "True"/"False", so it is lower-cased to the OData literal;
            // isInternal = false adds " and IsInternal eq false", and null adds no clause.
            var filter = $@"Vendors?$select=Id,VendorId,Name,IsInternal&$filter=Id eq '{EscapeODataString(vendorId)}'" + (isInternal.HasValue ? $" and IsInternal eq {isInternal.ToString().ToLower()}" : "");

            var odataVendor = await _masterDataClient.Client.FindEntryAsync(filter);

            // As with manufacturers, an entry whose Id is not exactly vendorId is treated as not
            // found.
            if (odataVendor != null && (string) odataVendor["Id"] != vendorId)
            {
                odataVendor = null;
            }

            var vendor = odataVendor != null
                ? new VendorProxy
                {
                    Id = (string) odataVendor["Id"],
                    Name = (string) odataVendor["Name"],
                    VendorId = (string) odataVendor["VendorId"],
                    IsInternal = (bool)odataVendor["IsInternal"]
                }
                : null;

            return vendor;
        }
        /// <summary>
        /// Looks up by the business VendorId, not the key Id. IsInternal is used only as a filter
        /// and is not selected, so the returned proxy keeps its default value for it.
        /// </summary>
        public async Task<VendorProxy> GetVendorByBusinessIdAsync(string vendorId, bool? isInternal)
        {
            // The clause begins with "and" and is joined to the query after a space, giving e.g.
            // "VendorId eq 'V1' and IsInternal eq true".
            var filter = isInternal.HasValue ? $"and IsInternal eq {isInternal.ToString().ToLower()}" : string.Empty;

            var odataVendor = await _masterDataClient.Client.FindEntryAsync($"Vendors?$select=Id,VendorId,Name&$filter=VendorId eq '{EscapeODataString(vendorId)}' {filter}");

            if (odataVendor != null && (string) odataVendor["VendorId"] != vendorId)
            {
                odataVendor = null;
            }

            var vendor = odataVendor != null
                ? new VendorProxy
                {
                    Id = (string) odataVendor["Id"],
                    Name = (string) odataVendor["Name"],
                    VendorId = (string) odataVendor["VendorId"]
                }
                : null;

            return vendor;
        }

        /// <summary>
        /// Builds readable lines for the channels a vendor can actually be reached on and that the
        /// send options enable, e.g. ["B2B: X", "EMAIL: a@x,b@x, ( Excel,PDF )"]. It returns null
        /// for missing input or an unknown vendor, and an empty list when no channel applies.
        /// </summary>
        public async Task<IEnumerable<string>> GetVendorIntegrationDescription(SendOptions sendOptions, string vendorId)
        {
            var results = new List<string>();

            if (sendOptions == null || string.IsNullOrWhiteSpace(vendorId))
            {
                return null;
            }

            // Loads every vendor with its integration fields and picks the one with a matching Id
            // on the client side, so the cost grows with the total number of vendors.
            var entries = await _masterDataClient.Client.For("Vendor")
                .Select("Id", "Name", "CustomerNumber", "IntegrationId", "Integration",
                    "FtpAndEmailIntegration", "DeliveryCondition", "TermsOfPayment", "ShippingNote", "OrderTemplateId", "OrderTemplateConsignmentId")
                .FindEntriesAsync();

                var vendor = entries.Select(entry => entry.AsVendorIntegrationProxy()).FirstOrDefault(x => x.Id == vendorId);

                if (vendor == null)
                {
                    return null;
                }

                // Each channel needs both sides: the vendor must have the target configured, and
                // the options must switch that channel on.
                if (vendor.Target != B2BTarget.None && sendOptions?.Channel?.IsB2B == true)
                {
                    results.Add($"B2B: {vendor.Target}");
                }

                if (!string.IsNullOrWhiteSpace(vendor.Url) && sendOptions?.Channel?.IsWebService == true)
                {
                    results.Add($"WebService: {vendor.Url}");
                }

                var emailFormats = new List<string>();
                if (vendor != null && vendor.Emails.Count() > 0 && sendOptions?.Channel?.IsEmail == true)
                {
                    if (sendOptions.Email.IsExcel == true) emailFormats.Add("Excel");
                    if (sendOptions.Email.IsPdf == true) emailFormats.Add("PDF");
                    if (sendOptions.Email.IsXml == true) emailFormats.Add("Xml");

                    // With formats selected the suffix reads ", ( Excel,PDF )"; with none it is
                    // left off and only the addresses are listed.
                    var formats = emailFormats.Count() > 0 ? $", ( {string.Join(",",emailFormats)} )" : string.Empty;
                    results.Add($"EMAIL: {string.Join(",", vendor.Emails)}{formats}");
                }

                // The same list is reused for the FTP formats, so it must be emptied first, or
                // email formats would appear in the FTP line.
                emailFormats.Clear();
                if (!string.IsNullOrWhiteSpace(vendor.FtpUrl) && sendOptions?.Channel?.IsFtp == true)
                {
                    if (sendOptions.FTP.IsExcel == true) emailFormats.Add("Excel");
                    if (sendOptions.FTP.IsPdf == true) emailFormats.Add("PDF");
                    if (sendOptions.FTP.IsXml == true) emailFormats.Add("Xml");

                    var formats = emailFormats.Count() > 0 ? $", ( {string.Join(",", emailFormats)} )" : string.Empty;
                    results.Add($"FTP: {vendor.FtpUrl}{formats}");
                }

                return results;
        }

        /// <summary>
        /// Every vendor must carry IsInternal. Because the projection is deferred, a missing value
        /// raises InvalidOperationException while the caller enumerates the result, not when this
        /// method is awaited.
        /// </summary>
        public async Task<IEnumerable<VendorProxy>> GetVendorsAsync()
        {
            var data = await _masterDataClient.Client
                .For("Vendor")
                .Select("Id", "VendorId", "Name", "IsNotificationEnabled", "PurchasingCurrencyId", "IsInternal")
                .FindEntriesAsync();

            return data.Select(entry =>
            {
                var vendor = new VendorProxy
                {
                    Id = entry["Id"]?.ToString(),
                    Name = entry["Name"]?.ToString(),
                    VendorId = entry["VendorId"]?.ToString(),
                    PurchasingCurrencyId = entry["PurchasingCurrencyId"]?.ToString(),
                    IsNotificationEnabled = entry.AsBool("IsNotificationEnabled")
                };

                var isInternal = entry.AsBool("IsInternal");
                if (!isInternal.HasValue)
                {
                    throw new InvalidOperationException("Vendor must provide 'IsInternal' field.");
                }

                vendor.IsInternal = isInternal.Value;

                return vendor;
            });
        }

        /// <summary>
        /// An existence check: a vendor is returned only when it matches the id and has
        /// AllowOverstockOfNonQuotedItems set, so any match means true and a missing vendor means
        /// false.
        /// </summary>
        public async Task<bool> GetVendorIsOverstockAllowedAsync(string vendorId)
        {
            var odataValue = await _masterDataClient.Client.FindEntryAsync(
                $@"Vendors?$select=Id&$filter=(Id eq '{EscapeODataString(vendorId)}') and (AllowOverstockOfNonQuotedItems eq true)");

            return (odataValue != null);
        }

        /// <summary>
        /// Maps the vendor's nested ConsignmentInvoicesConfiguration into send formats per channel.
        /// SingleOrDefault throws when more than one vendor shares the Id and gives null when none
        /// matches.
        /// </summary>
        public async Task<ConsignmentInvoicesConfigurationProxy> GetConsignmentInvoicesConfigurationAsync(string vendorId)
        {
            var odataValue = (await _masterDataClient.Client
                .FindEntriesAsync(
                    $@"Vendors?$select=Id,Name,Version,Integration,ConsignmentInvoicesConfiguration&$filter=Id eq '{EscapeODataString(vendorId)}'")
                .ConfigureAwait(false)).SingleOrDefault();

            if (odataValue == null)
                return null;


            // DistributionChannels holds the Channel switches plus the FTP and Email format
            // settings read below.
            var distributionChannels = (odataValue.AsObject("ConsignmentInvoicesConfiguration").AsObject("DistributionChannels"));
            // Missing values fall back to defaults: Version to 1, and each flag to false. For B2B
            // and web service, SendXml only copies the channel switch, so XML is sent exactly when
            // that channel is on.
            var vendor = new ConsignmentInvoicesConfigurationProxy
            {
                VendorId = odataValue.AsString("Id"),
                VendorName = odataValue.AsString("Name"),
                Version = odataValue.AsInt("Version") ?? 1,
                IsSentAutomatically = odataValue.AsObject("ConsignmentInvoicesConfiguration").AsBool("IsSentAutomatically") ?? false,
                From = odataValue.AsObject("ConsignmentInvoicesConfiguration").AsObject("NextPeriod").AsDateTimeOffset("From"),
                To = odataValue.AsObject("ConsignmentInvoicesConfiguration").AsObject("NextPeriod").AsDateTimeOffset("To"),
                Integration = odataValue.AsVendorIntegrationProxy(),

                B2BSendFormat = new SendFormatProxy()
                {
                    IsUsed = distributionChannels.AsObject("Channel").AsBool("IsB2B") ?? false,
                    SendXml = distributionChannels.AsObject("Channel").AsBool("IsB2B") ?? false
                },

                WebServiceSendFormat = new SendFormatProxy()
                {
                    IsUsed = distributionChannels.AsObject("Channel").AsBool("IsWebService") ?? false,
                    SendXml = distributionChannels.AsObject("Channel").AsBool("IsWebService") ?? false
                },

                FtpSendFormat = new SendFormatProxy()
                {
                    IsUsed = distributionChannels.AsObject("Channel").AsBool("IsFtp") ?? false,
                    SendXml = distributionChannels.AsObject("FTP").AsBool("IsXml") ?? false,
                    SendExcel = distributionChannels.AsObject("FTP").AsBool("IsExcel") ?? false,
                    SendPdf = distributionChannels.AsObject("FTP").AsBool("IsPdf") ?? false,
                    ExcelTemplate = distributionChannels.AsObject("FTP").AsString("ExcelTemplate"),
                    PdfTemplate = distributionChannels.AsObject("FTP").AsString("PdfTemplate")
                },

                EmailSendFormat = new EmailSendFormatProxy()
                {
                    IsUsed = distributionChannels.AsObject("Channel").AsBool("IsEmail") ?? false,
                    SendXml = distributionChannels.AsObject("Email").AsBool("IsXml") ?? false,
                    SendExcel = distributionChannels.AsObject("Email").AsBool("IsExcel") ?? false,
                    SendPdf = distributionChannels.AsObject("Email").AsBool("IsPdf") ?? false,
                    ExcelTemplate = distributionChannels.AsObject("Email").AsString("ExcelTemplate"),
                    PdfTemplate = distributionChannels.AsObject("Email").AsString("PdfTemplate"),
                    CustomEmail = new CustomEmailProxy()
                    {
                        IsActive = distributionChannels.AsObject("Email").AsObject("CustomEmail").AsBool("IsActive") ?? false,
                        Subject = distributionChannels.AsObject("Email").AsObject("CustomEmail").AsString("Subject"),
                        Body = distributionChannels.AsObject("Email").AsObject("CustomEmail").AsString("Body")
                    }
                }
            };

            return vendor;
        }

        /// <summary>
        /// Unlike the single-vendor description, this also selects PrimaryEmailAddress,
        /// CustomerShipToID and OrderIdPrefix before each entry is mapped by
        /// AsVendorIntegrationProxy.
        /// </summary>
        public async Task<IEnumerable<VendorIntegrationProxy>> GetVendorsIntegrationAsync()
        {
            var entries = await _masterDataClient.Client.For("Vendor")
                .Select("Id", "Name", "CustomerNumber", "PrimaryEmailAddress", "IntegrationId", "Integration", "FtpAndEmailIntegration",
                    "DeliveryCondition", "TermsOfPayment", "ShippingNote", "OrderTemplateId", "OrderTemplateConsignmentId", "CustomerShipToID", "OrderIdPrefix")
                .FindEntriesAsync();

            var vendors = entries.Select(entry => entry.AsVendorIntegrationProxy());

            return vendors;
        }

        public async Task<IEnumerable<ManufacturerProxy>> GetManufacturersAsync()
        {
            var data = await _masterDataClient.Client.For("Manufacturer")
                .Select(
                    nameof(Manufacturer.Id),
                    nameof(Manufacturer.ManufacturerId),
                    nameof(Manufacturer.Name))
                .FindEntriesAsync();

            return data.Select(entry => new ManufacturerProxy()
            {
                Id = entry["Id"]?.ToString(),
                Name = entry["Name"]?.ToString(),
                ManufacturerId = entry["ManufacturerId"]?.ToString()
            });
        }

        /// <summary>
        /// Calls the GetPrimary function on AddressInformation with vendorId as its parameter, and
        /// returns null when no single result comes back.
        /// </summary>
        public async Task<AddressInformationProxy> GetVendorPrimaryAddressInformationAsync(string vendorId)
        {
            var result = await _masterDataClient.Client.For("AddressInformation").Function("GetPrimary")
                .Set(new { vendorId }).ExecuteAsSingleAsync();

            if (result != null)
            {
                var addressInformation = new AddressInformationProxy()
                {
                    Id = result.AsString("Id"),
                    VendorId = result.AsString("VendorId"),
                    Street = result.AsString("Street"),
                    StreetNumber = result.AsString("StreetNumber"),
                    City = result.AsString("City"),
                    PostalCode = result.AsString("PostalCode"),
                    CountryCode = result.AsString("CountryCode"),
                    Comment = result.AsString("Comment")
                };

                return addressInformation;
            }

            return null;
        }

        /// <summary>
        /// Returns null both when the vendor does not exist and when it has no prefix, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public async Task<string> GetVendorOrderIdPrefixAsync(string vendorId)
        {
            var entry = (await _masterDataClient.Client
                .FindEntriesAsync($@"Vendors?$select=Id,OrderIdPrefix&$filter=Id eq '{EscapeODataString(vendorId)}'")
                .ConfigureAwait(false)).SingleOrDefault();

            if (entry == null)
                return null;

            return entry.AsString("OrderIdPrefix");
        }

        /// <summary>
        /// Expands the purchasing currency in the same request; null means either no such vendor or
        /// no currency assigned.
        /// </summary>
        public async Task<CurrencyProxy> GetVendorCurrencyAsync(string vendorId)
        {
            var entry = (await _masterDataClient.Client
                .FindEntriesAsync($@"Vendors?$select=Id&$expand=PurchasingCurrency&$filter=Id eq '{EscapeODataString(vendorId)}'")
                .ConfigureAwait(false)).SingleOrDefault();

            if(entry == null)
                return null;

            var purchasingCurrency = entry.AsObject("PurchasingCurrency");

            if (purchasingCurrency == null)
                return null;

            return new CurrencyProxy()
            {
                Id = purchasingCurrency.AsString("Id"),
                Name = purchasingCurrency.AsString("Name"),
                RatioFrom = purchasingCurrency.AsDecimal("ConversionRatioFrom"),
                RatioTo = purchasingCurrency.AsDecimal("ConversionRatioTo"),
                Position = purchasingCurrency.AsString("Position")
            };
        }

        /// <summary>
        /// Maps every vendor Id to its purchasing currency proxy, or to null when none is assigned.
        /// The currency Id is not filled in here. ToDictionary throws ArgumentException if the
        /// server returns the same vendor Id twice.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, CurrencyProxy>> GetVendorCurrenciesAsync()
        {
            var entries = (await _masterDataClient.Client
                    .FindEntriesAsync($@"Vendors?$select=Id&$expand=PurchasingCurrency")
                    .ConfigureAwait(false))
                .Select(x =>
                {
                    var currencyObject = x.AsObject("PurchasingCurrency");
                    CurrencyProxy currency = null;
                    if (currencyObject != null)
                        currency = new CurrencyProxy()
                        {
                            Name = currencyObject.AsString("Name"),
                            Position = currencyObject.AsString("Position"),
                            RatioFrom = currencyObject.AsDecimal("ConversionRatioFrom"),
                            RatioTo = currencyObject.AsDecimal("ConversionRatioTo")
                        };

                    return new
                    {
                        VendorId = x["Id"].ToString(),
                        Proxy = currency
                    };
                })
                .ToDictionary(x => x.VendorId, x=>x.Proxy);

            return entries;
        }

        /// <summary>
        /// The created proxy is built from the server's reply, so a server-assigned Id is included.
        /// </summary>
        public async Task<ManufacturerProxy> CreateManufacturerAsync(ManufacturerProxy manufacturer)
        {
            var odataManufacturer = await _masterDataClient.Client
                .For("Manufacturer")
                .Set(manufacturer)
                .InsertEntryAsync();

            return new ManufacturerProxy
            {
                Id = odataManufacturer.AsString("Id"),
                Name = odataManufacturer.AsString("Name"),
                ManufacturerId = odataManufacturer.AsString("ManufacturerId")
            };
        }

        public async Task<VendorProxy> CreateVendorAsync(VendorProxy vendor)
        {
            // Mutates the caller's object: a null NotificationEmails becomes an empty array before
            // it is sent.
            vendor.NotificationEmails = vendor.NotificationEmails ?? new string[0];

            var odataVendor = await _masterDataClient.Client
                .For("Vendor")
                .Set(vendor)
                .InsertEntryAsync();

            return new VendorProxy
            {
                Id = odataVendor.AsString("Id"),
                Name = odataVendor.AsString("Name"),
                VendorId = odataVendor.AsString("VendorId"),
            };
        }

        public async Task<string> AddVendorAddressAsync(AddressInformationProxy addressInformation)
        {
            var odataAddressInformation = await _masterDataClient.Client
                .For("AddressInformation")
                .Set(addressInformation)
                .InsertEntryAsync();

            return odataAddressInformation.AsString("Id");
        }

        public async Task<string> AddVendorContactPersonAsync(ContactPersonProxy contactPerson)
        {
            var value = await _masterDataClient.Client
                .For("ContactPerson")
                .Set(contactPerson)
                .InsertEntryAsync();

            return value.AsString("Id");
        }

        /// <summary>
        /// Uses the plain Web API rather than the OData client. The OData-style JSON body {"value":
        /// [...]} is read into an anonymous shape, and Json.NET matches "value" to Value without
        /// regard to case.
        /// </summary>
        public async Task<IEnumerable<OrderingVendorProxy>> GetAllOrderingVendorsAsync()
        {
            using (var webApiClient = GetWebApiClient())
            {
                var response = await webApiClient.GetAsync($"Vendors/OrderingVendors");

                // A non-success status throws HttpRequestException before the body is read.
                response.EnsureSuccessStatusCode();

                var contents = await response.Content.ReadAsStringAsync();

                var vendors = JsonConvert.DeserializeAnonymousType(contents,
                new
                {
                    Value = new OrderingVendorProxy[0]
                });

                return vendors.Value;
            }
        }

        /// <summary>
        /// ["a","b"] becomes the filter "Id eq 'a' or Id eq 'b'". A null or empty list gives no
        /// filter, and then every vendor is returned.
        /// </summary>
        public async Task<IEnumerable<VendorMinMaxValueProxy>> GetVendorsMinMaxValuesAsync(IEnumerable<string> vendorIds)
        {
            var query = string.Join(" or ", vendorIds?.Select(x => $"Id eq '{EscapeODataString(x)}'") ?? new string[0]);

            var filter = string.IsNullOrEmpty(query) ? string.Empty : $"&$filter={query}";

            var configuration = await _masterDataClient.Client
                .FindEntriesAsync($"Vendors?$select=Id,HasMinimumOrderValue,MinimumOrderValue,HasMaximumOrderValue,MaximumOrderValue" + filter);

            return configuration.Select(x => new VendorMinMaxValueProxy()
            {
                Id = x.AsString("Id"),
                MinimalValue = x.AsBool("HasMinimumOrderValue") == true ? x.AsDecimal("MinimumOrderValue") : null,
                MaximalValue = x.AsBool("HasMaximumOrderValue") == true ? x.AsDecimal("MaximumOrderValue") : null
            });
        }

        public async Task<bool> IsTemplateAssignedAsync(string templateId)
        {
            return await _masterDataClient.Client
                .For("Vendor")
                .Function("IsOrderTemplateAssigned")
                .Set(new { templateId })
                .ExecuteAsScalarAsync<bool>();
        }

        /// <summary>
        /// Maps key Id to business VendorId for every vendor.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> GetVendorIds()
        {
            var result = await _masterDataClient.Client
                .For("Vendor")
                .Select("Id", "VendorId").FindEntriesAsync();

            return result.ToDictionary(x => x["Id"].ToString(), x => x["VendorId"].ToString());
        }

        /// <summary>
        /// Returns the typed query task directly, without awaiting it here.
        /// </summary>
        public Task<IEnumerable<Manufacturer>> GetAllManufacturersAsync()
        {
            return _masterDataClient.Client.For<Manufacturer>().FindEntriesAsync();
        }
      
        /// <summary>
        /// A null vendorId drops the filter and returns every vendor. Lead times are stored in days
        /// and converted, e.g. LeadTime 3 gives 3 × TimeConstants.HoursInDay; a null day count
        /// stays null. An empty result gives an empty array.
        /// </summary>
        public async Task<IReadOnlyCollection<VendorLeadTimesProxy>> GetVendorLeadTimeInHoursAsync(string vendorId)
        {
            string filter = string.Empty;
            if (vendorId != null)
            {
                filter = $@"&$filter=Id eq '{EscapeODataString(vendorId)}'";
            }

            var vendorsProductHierarchies = await  _masterDataClient.Client.FindEntriesAsync($"Vendors?$select=Id,LeadTime,ServiceLeadTime{filter}");

            return vendorsProductHierarchies?
                .Select(x => new VendorLeadTimesProxy
                {
                    Id = (string)x["Id"],
                    LeadTimeInHours = ((int?)x["LeadTime"]) * TimeConstants.HoursInDay,
                    ServiceLeadTimeInHours = ((int?)x["ServiceLeadTime"]) * TimeConstants.HoursInDay
                })
                .ToArray() ?? Array.Empty<VendorLeadTimesProxy>();
        }
        /// <summary>
        /// Only the first matching record is returned. With a null vendorId the filter, including
        /// isInternal, is left out, so that is the first vendor of the unfiltered list.
        /// </summary>
        public async Task<ReportingVendorProxy> GetReportingVendorAsync(string vendorId, bool? isInternal)
        {
            string filter = string.Empty;
            if (vendorId != null)
            {
                filter = $@"&$filter=Id eq '{EscapeODataString(vendorId)}'" + (isInternal.HasValue ? $" and IsInternal eq {isInternal.ToString().ToLower()}" : "");
            }

            var odataRecord = (await _masterDataClient.Client.FindEntriesAsync($@"Vendors?select=Id,Name,VendorId,LeadTime,ServiceLeadTime&$expand=PurchasingCurrency{filter}")).Select(x =>
            {
                var value = new ReportingVendorProxy()
                {
                    Id = x.AsString("Id"),
                    Name = x.AsString("Name"),
                    VendorId = x.AsString("VendorId"),
                    LeadTimes = new VendorLeadTimesProxy
                    {
                        LeadTimeInHours = ((int?)x["LeadTime"]) * TimeConstants.HoursInDay,
                        ServiceLeadTimeInHours = ((int?)x["ServiceLeadTime"]) * TimeConstants.HoursInDay
                    }
                };

                var currency = x.AsObject("PurchasingCurrency");

                if (currency != null)
                {
                    value.PurchasingCurrency = new CurrencyProxy
                    {
                        Id = currency.AsString("Id"),
                        Name = currency.AsString("Name"),
                        RatioFrom = currency.AsDecimal("ConversionRatioFrom"),
                        RatioTo = currency.AsDecimal("ConversionRatioTo"),
                        Position = currency.AsString("Position").ToString()
                    };
                }

                return value;
            }).FirstOrDefault();

            return odataRecord;
        }

        /// <summary>
        /// Same mapping as GetReportingVendorAsync, but for all vendors, materialised into an
        /// array.
        /// </summary>
        public async Task<IReadOnlyCollection<ReportingVendorProxy>> GetReportingVendorsAsync()
        {
            var odataRecord = (await _masterDataClient.Client.FindEntriesAsync($@"Vendors?select=Id,Name,VendorId,LeadTime,ServiceLeadTime&$expand=PurchasingCurrency")).Select(x =>
            {
                var value = new ReportingVendorProxy()
                {
                    Id = x.AsString("Id"),
                    Name = x.AsString("Name"),
                    VendorId = x.AsString("VendorId"),
                    LeadTimes = new VendorLeadTimesProxy
                    {
                        LeadTimeInHours = ((int?)x["LeadTime"]) * TimeConstants.HoursInDay,
                        ServiceLeadTimeInHours = ((int?)x["ServiceLeadTime"]) * TimeConstants.HoursInDay
                    }
                };

                var currency = x.AsObject("PurchasingCurrency");

                if (currency != null)
                {
                    value.PurchasingCurrency = new CurrencyProxy
                    {
                        Id = currency.AsString("Id"),
                        Name = currency.AsString("Name"),
                        RatioFrom = currency.AsDecimal("ConversionRatioFrom"),
                        RatioTo = currency.AsDecimal("ConversionRatioTo"),
                        Position = currency.AsString("Position").ToString()
                    };
                }

                return value;
            }).ToArray();

            return odataRecord;
        }

        /// <summary>
        /// Each Send…NotificationAsync method only picks the controller action name; the POST
        /// itself is done in SendNotificationAsync.
        /// </summary>
        public async Task SendNewSuggestedOrderNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendNewSuggestedOrderNotification");
        }

        public async Task SendOrderSentNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendOrderSentNotification");
        }

        public async Task SendOrderCancelledNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendOrderCancelledNotification");
        }

        public async Task SendLateOrderNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendLateOrderNotification");
        }

        public async Task SendScrappedServiceItemNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendScrappedServiceItemNotification");
        }

        public async Task SendNoOrderGeneratedNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendNoOrderGeneratedNotification");
        }

        public async Task SendOrderSendFailedNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendOrderSendFailedNotification");
        }

        /// <summary>
        /// Passes the whole list of manufacturer names to the server-side
        /// CreateDefaultManufacturers action in one call.
        /// </summary>
        public async Task CreateDefaultManufacturersAsync(IEnumerable<string> manufacturers)
        {
            await _masterDataClient.Client.For("Manufacturer")
                .Action("CreateDefaultManufacturers")
                .Set(new { manufacturers })
                .ExecuteAsync();
        }

        /// <summary>
        /// Invokes the vendor's UpdateLastPeriodCreated action; the period state is changed on the
        /// server, not by this client.
        /// </summary>
        public async Task UpdateVendorLastPeriodCreatedAsync(string vendorId)
        {
            await _masterDataClient.Client
                .For("Vendor")
                .Action("UpdateLastPeriodCreated")
                .Set(new { vendorId })
                .ExecuteAsync();
        }

        /// <summary>
        /// The base address and the token client/scope pair match GetWebApiClient, so the OData and
        /// plain HTTP calls reach the same service with the same credentials.
        /// </summary>
        private ODataClient GetODataClient()
        {
            var configuration = new ODataClientConfiguration
            {
                BaseUri = new Uri($"{ConnectivitySettings.Instance.AdministrationBaseUri}/MasterData/"),
                Authentication = new ODataClientAuthentication
                {
                    ClientId = "tasks_client",
                    Scope = "admin_portal_api"
                },
                TokenProvider = TokenProviderFactory.AdminPortalInstance,
                CustomerId = Thread.CurrentPrincipal.GetCustomerId()
            };
            return new ODataClient(configuration);
        }

        /// <summary>
        /// Fetches a token and builds a new HttpClient on every call, waiting for the token
        /// synchronously. The caller owns the client and disposes it with using.
        /// </summary>
        private static HttpClient GetWebApiClient()
        {
            var accessToken = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;
            var webClient = Security.Proxy.HttpClientProxyFactory.Create();
            webClient.SetBearerToken(accessToken);
            webClient.BaseAddress = new Uri($"{ConnectivitySettings.Instance.AdministrationBaseUri}/MasterData/");
            return webClient;
        }

        /// <summary>
        /// Doubles single quotes, the OData rule for quotes inside a string literal, and then
        /// percent-encodes the value for the URL, e.g. "A B" becomes "A%20B". Null becomes an empty
        /// string, so the literal turns into ''.
        /// </summary>
        private static string EscapeODataString(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value.Replace("'", "''"));
        }

        /// <summary>
        /// Serialises the notification as UTF-8 JSON and posts it to
        /// MasterDataCustomNotifications/{controllerMethod}; a non-success status throws.
        /// </summary>
        private async Task SendNotificationAsync(NotificationProxy notification, string controllerMethod)
        {
            using (var client = GetWebApiClient())
            {
                var response = await client.PostAsync($"MasterDataCustomNotifications/{controllerMethod}",
                    new StringContent(JsonConvert.SerializeObject(notification), Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();
            }
        }
    }
}
