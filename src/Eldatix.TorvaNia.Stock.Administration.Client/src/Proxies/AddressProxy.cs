/*
 * Holds an address as six string properties with no validation, so any of them may be null or
 * empty.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class AddressProxy
    {
        public string CountryCode { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string RegionCode { get; set; }
    }
}
