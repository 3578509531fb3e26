/*
 * Holds separate Production and Test B2B connections under the "B2B" section name; both stay null
 * until assigned.
 */
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Configuration.Shared
{
    public class B2BSettings : Settings<B2BSettings>
    {
        public static B2BSettings Instance => _settings.Get();
        public B2BSettings() : base("B2B", null, true) { }

        public B2BConnectionSettings Production { get; set; }

        public B2BConnectionSettings Test { get; set; }

        private static B2BSettings _settings = new B2BSettings();
    }
}
