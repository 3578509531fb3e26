using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.Notification
{
    public interface INotificationMessage
    {
        string ContentType { get; }

        T GetContent<T>();

        Task CompleteAsync();
    }
}
