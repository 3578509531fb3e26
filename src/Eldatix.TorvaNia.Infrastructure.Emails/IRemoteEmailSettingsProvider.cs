using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.Emails
{
    public interface IRemoteEmailSettingsProvider
    {
        Task<EmailSettings> GetEmailSettingsAsync();
    }
}
