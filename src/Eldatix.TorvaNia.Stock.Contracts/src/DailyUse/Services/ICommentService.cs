/*
 * Sends one comment of a given type for a device, a transaction and an array of item ids.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface ICommentService
    {
        void SendComment(string type, string text, string deviceId, string transactionId, string[] itemIds);
    }
}
