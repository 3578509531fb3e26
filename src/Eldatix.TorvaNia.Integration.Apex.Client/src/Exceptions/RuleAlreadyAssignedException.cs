/*
 * Exception for a rule that is already assigned, prefixed like every other client error.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public sealed class RuleAlreadyAssignedException : ApexApiException
    {
        public RuleAlreadyAssignedException(string error) : base(error)
        {}
    }
}
