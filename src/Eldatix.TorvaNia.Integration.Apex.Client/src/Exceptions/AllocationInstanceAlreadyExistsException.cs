/*
 * Exception raised when an allocation instance being created already exists; the message gets the
 * base prefix.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class AllocationInstanceAlreadyExistsException : ApexApiException
    {
        public AllocationInstanceAlreadyExistsException(string error) : base(error)
        {}
    }
}
