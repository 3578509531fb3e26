/*
 * Callback interface through which the vending service publishes machine events asynchronously.
 */
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.VendingMachines.Services.Contracts
{
    public interface IMachineEventsHandler
    {
        Task OnEventOccured(VendingMachineEvent @event);
    }
}
