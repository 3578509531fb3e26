/*
 * Binds the Health section into a cached object whose AddressesToCheck maps each key to an array
 * of strings.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Configuration
{
    public class HealthSettings : Settings<HealthSettings>
    {
        private static HealthSettings _settings = new HealthSettings();

        public static HealthSettings Instance => _settings.Get();

        public HealthSettings() : base(sectionName: "Health")
        {
        }

        /// <summary>
        /// Stays null when the section or this key is missing.
        /// </summary>
        public Dictionary<string, string[]> AddressesToCheck { get; set; }
    }
}
