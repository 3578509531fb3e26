/*
 * Binds the Redirects section into a cached object reached through Instance.
 */
using System.Collections.Generic;


namespace Eldatix.TorvaNia.Configuration
{
    public sealed class RedirectSettings : Settings<RedirectSettings>
    {
        private static RedirectSettings _settings = new RedirectSettings();

        public static RedirectSettings Instance => _settings.Get();

        public RedirectSettings() : base(sectionName: "Redirects" )
        {
        }

        /// <summary>
        /// Maps each configured key to a string and stays null when the section or key is missing.
        /// </summary>
        public Dictionary<string, string> Global { get; set; }
    }
}
