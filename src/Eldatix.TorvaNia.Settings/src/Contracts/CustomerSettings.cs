/*
 * Entity that carries a binary payload together with its MIME type.
 */
namespace Eldatix.TorvaNia.Settings.Contracts
{
    using Domain.Model;

    public class CustomerSettings : Entity
    {
        public string MimeType { get; set; }

        public byte[] Content { get; set; }
    }
}
