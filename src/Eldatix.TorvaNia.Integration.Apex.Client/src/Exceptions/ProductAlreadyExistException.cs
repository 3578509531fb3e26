/*
 * Exception for a product that already exists; the base class prefixes its error text.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class ProductAlreadyExistException : ApexApiException
    {
        public ProductAlreadyExistException(string error) : base(error)
        {}
    }
}
