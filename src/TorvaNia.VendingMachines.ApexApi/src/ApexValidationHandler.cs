/*
 * Callback that checks whether a message matches a running pick.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    public delegate bool ApexValidationHandler(string employeeId, string userName);
}
