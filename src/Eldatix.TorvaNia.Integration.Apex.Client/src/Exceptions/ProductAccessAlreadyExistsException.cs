/*
 * Exception for an existing product access; the error text is prefixed by the base class.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class ProductAccessAlreadyExistsException : ApexApiException
    {
        public ProductAccessAlreadyExistsException(string error) : base(error)
        {}
    }
}
