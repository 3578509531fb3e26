using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.Emails
{
    /// <summary>
    /// Takes an e-mail for delivery: sends it, or queues it for sending.
    /// </summary>
    public interface IEmailHandler
    {
        bool HandleEmail(Email email);

        bool HandleEmail(Email email, out string failReason);
    }
}
