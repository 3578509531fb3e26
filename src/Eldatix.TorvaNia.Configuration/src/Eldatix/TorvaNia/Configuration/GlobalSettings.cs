/*
 * A fixed flag: SkipLicenseCheck always returns false.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public static class GlobalSettings
    {
        public static bool SkipLicenseCheck => false;
    }
}
