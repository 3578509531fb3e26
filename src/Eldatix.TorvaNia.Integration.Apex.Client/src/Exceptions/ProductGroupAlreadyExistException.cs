/*
 * Exception for an existing product group; the base class prefixes its error text.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class ProductGroupAlreadyExistException : ApexApiException
    {
        public ProductGroupAlreadyExistException(string error) : base(error)
        {}
    }
}
