/*
 * Exception for a missing resource; the base class prefixes the error text.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class ResourceNotFoundException : ApexApiException
    {
        public ResourceNotFoundException(string error) : base(error)
        {}
    }
}
