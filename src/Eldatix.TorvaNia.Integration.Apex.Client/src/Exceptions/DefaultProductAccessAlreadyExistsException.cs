/*
 * Exception for a default product access that already exists; it carries the error text under the
 * base prefix.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class DefaultProductAccessAlreadyExistsException : ApexApiException
    {
        public DefaultProductAccessAlreadyExistsException(string error) : base(error)
        {}
    }
}
