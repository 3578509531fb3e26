using System;

namespace TorvaNia.Installer.Common
{
    /// <summary>
    /// Checks that an Admin Portal address can be used for the brand.
    /// </summary>
    public static class BrandUriValidation
    {
        /// <summary>
        /// The brand must be set and the address, in the form CommonHelper.UpdateUri gives it,
        /// must be an absolute http or https URI.
        /// </summary>
        public static bool Validate(string uri, string brand)
        {
            if (string.IsNullOrWhiteSpace(brand))
            {
                return false;
            }

            return Uri.TryCreate(CommonHelper.UpdateUri(uri), UriKind.Absolute, out var result)
                   && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps);
        }
    }
}
