/*
 * Loads currencies, vendors and manufacturers from the master data client once and keeps them in
 * lookup tables for checks during import and export. FillIfRequired fills each group only while
 * its table is still null, so later calls reuse the data and never refresh it. Currencies load
 * first because the vendor-to-currency table joins on them. The getters read only these tables, so
 * FillIfRequired has to run before them, and the Is...Valid methods return false until it has.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation.ImportExport
{
    using Proxies = Eldatix.TorvaNia.MasterData.Client.Proxies;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Eldatix.TorvaNia.MasterData.Client;
    using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;

    /// <summary>
    /// A central store of master data for use when checking, importing and exporting data.
    /// </summary>
    public class MasterDataIdsStore : IMasterDataIdsStore
    {
        private readonly IMasterDataClient _masterDataClient;
        private HashSet<string> _vendorIdsCache;
        private HashSet<string> _manufacturerIdsCache;

        private Dictionary<string, string> _vendorNameToIdCache;
        private Dictionary<string, string> _manufacturerNameToIdCache;

        private Dictionary<string, string> _vendorIdToNameCache;
        private Dictionary<string, string> _manufacturerIdToNameCache;
        private Dictionary<string, Proxies.CurrencyProxy> _currencyIdToNameCache;

        private Dictionary<string, string> _vendorNameToCurrencyCache;    // vendor name -> currency name


        public MasterDataIdsStore(IMasterDataClientFactory masterDataClientFactory)
        {
            _masterDataClient = masterDataClientFactory.Create();
        }

        public void FillIfRequired()
        {
            if (_currencyIdToNameCache == null)
            {
                // This waits on the call synchronously. A null result becomes an empty array, so
                // the table is still created and the load is not repeated.
                var currencies = (_masterDataClient.GetCurrenciesAsync().Result)?.ToArray()
                    ?? new Proxies.CurrencyProxy[] { };

                // ToDictionary throws on a duplicate currency Id, which leaves this table null so
                // the next call loads it again.
                _currencyIdToNameCache =
                    currencies.ToDictionary(
                        x => x.Id, 
                        x => x);
            }


            if (_vendorIdsCache == null)
            {
                var vendors = (_masterDataClient.GetVendorsAsync().Result)?.ToArray()
                    ?? new Proxies.VendorProxy[] { };

                _vendorIdsCache = new HashSet<string>(vendors.Select(x => x.Id));
                // Vendor names become keys here, so two vendors with the same name make
                // ToDictionary throw an ArgumentException.
                _vendorNameToIdCache = vendors.ToDictionary(x => x.Name, x => x.Id);
                _vendorIdToNameCache = vendors.ToDictionary(x => x.Id, x => x.Name);
                // This is a left join of vendors to currencies on PurchasingCurrencyId. A vendor
                // whose currency id is not in the currency table gets a default pair, and its null
                // Key maps that vendor to a null currency name. A vendor whose id matches a loaded
                // currency maps to that currency's Name.
                _vendorNameToCurrencyCache =
                    vendors.GroupJoin(
                            _currencyIdToNameCache, 
                            v => v.PurchasingCurrencyId, 
                            c => c.Key, 
                            (v, vcs) => new { v, vcs})
                        .SelectMany(
                            a => a.vcs.DefaultIfEmpty(), 
                            (a, vendorCurrency) => new { Name = a.v.Name, currency = vendorCurrency.Key == null ? null : vendorCurrency.Value.Name })
                        .ToDictionary(
                            x => x.Name, 
                            x => x.currency);
            }

            if (_manufacturerIdsCache == null)
            {
                var manufacturers = (_masterDataClient.GetManufacturersAsync().Result)?.ToArray()
                    ?? new Proxies.ManufacturerProxy[] {};

                _manufacturerIdsCache = new HashSet<string>(manufacturers.Select(x => x.Id));
                _manufacturerNameToIdCache = manufacturers.ToDictionary(x => x.Name, x => x.Id);
                _manufacturerIdToNameCache = manufacturers.ToDictionary(x => x.Id, x => x.Name);
            }
        }

        public bool IsVendorIdValid(string vendorId)
        {
            return _vendorIdsCache?.Contains(vendorId) ?? false;
        }

        public bool IsManufacturerIdValid(string manufacturerId)
        {
            return _manufacturerIdsCache?.Contains(manufacturerId) ?? false;
        }

        /// <summary>
        /// This reads the table directly, so it fails if FillIfRequired has not filled it yet. An
        /// unknown name returns null.
        /// </summary>
        public string GetVendorId(string vendorName)
        {
            return _vendorNameToIdCache.ContainsKey(vendorName)
                ? _vendorNameToIdCache[vendorName]
                : null;
        }

        public string GetManufacturerId(string manufacturerName)
        {
            return _manufacturerNameToIdCache.ContainsKey(manufacturerName)
                ? _manufacturerNameToIdCache[manufacturerName]
                : null;
        }

        public string GetVendorName(string vendorId)
        {
            return _vendorIdToNameCache.ContainsKey(vendorId)
                ? _vendorIdToNameCache[vendorId]
                : null;
        }

        public string GetManufacturerName(string manufacturerId)
        {
            return _manufacturerIdToNameCache.ContainsKey(manufacturerId)
                ? _manufacturerIdToNameCache[manufacturerId]
                : null;
        }

        /// <summary>
        /// Unlike the other getters, a null or empty name returns null before the dictionary is
        /// touched. A known vendor without a matching currency also yields null.
        /// </summary>
        public string GetVendorCurrency(string vendorName)
        {
            return !String.IsNullOrEmpty(vendorName) && _vendorNameToCurrencyCache.ContainsKey(vendorName)
                ? _vendorNameToCurrencyCache[vendorName]
                : null;
        }
    }
}
