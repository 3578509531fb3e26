/*
 * Exception for an existing position group control, carrying the error text with the base prefix.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class PositionGroupControlAlreadyExists : ApexApiException
    {
        public PositionGroupControlAlreadyExists(string error) : base(error)
        {}
    }
}
