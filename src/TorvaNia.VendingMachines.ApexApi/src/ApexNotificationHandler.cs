/*
 * Callback through which AdapterNotificationClient forwards a converted message to the adapter.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System.Threading;
    using System.Threading.Tasks;

    public delegate Task ApexNotificationHandler(NotificationMessage message, CancellationToken token);
}
