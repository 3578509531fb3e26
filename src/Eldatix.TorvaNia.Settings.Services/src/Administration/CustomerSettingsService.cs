namespace Eldatix.TorvaNia.Settings.Administration.Services
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using Contracts;
    using Data.Repositories;
    using Domain.Services;
    using Infrastructure.Data;

    /// <summary>
    /// The customer's logo: one CustomerSettings row per customer holding the image bytes and their MIME type.
    /// As an entity service it is also the logo's import/export storage.
    /// </summary>
    public class CustomerSettingsService : EntityService<CustomerSettings>, ICustomerSettingsService
    {
        private readonly ICustomerSettingsRepository _repository;

        public CustomerSettingsService(ICustomerSettingsRepository repository, ObjectCopier copier) : base(repository, copier)
        {
            _repository = repository;
        }

        /// <summary>
        /// The stream must hold an image; its format gives the MIME type. Anything else throws.
        /// </summary>
        public CustomerSettings AddOrUpdate(Stream imageStream)
        {
            byte[] content;
            using (var buffer = new MemoryStream())
            {
                imageStream.CopyTo(buffer);
                content = buffer.ToArray();
            }

            string mimeType;
            using (var image = Image.FromStream(new MemoryStream(content)))
            {
                mimeType = ImageCodecInfo.GetImageDecoders().First(codec => codec.FormatID == image.RawFormat.Guid).MimeType;
            }

            var setting = _repository.Get().SingleOrDefault();
            if (setting == null)
            {
                setting = new CustomerSettings { Id = _repository.GetId(), Content = content, MimeType = mimeType };
                _repository.Add(setting);
            }
            else
            {
                setting.Content = content;
                setting.MimeType = mimeType;
                _repository.Update(setting, setting.Id);
            }

            return setting;
        }

        public bool Delete()
        {
            var setting = _repository.Get().SingleOrDefault();
            return setting != null && _repository.Delete(setting.Id);
        }
    }
}
