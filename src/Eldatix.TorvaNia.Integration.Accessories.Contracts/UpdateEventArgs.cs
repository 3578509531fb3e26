using System;

namespace Eldatix.TorvaNia.Integration.Accessories.Contracts
{
    /// <summary>
    /// An update the updater reported: necessary or optional, whether installing it needs
    /// elevation, and from when it may be installed automatically.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public bool AreUpdatesNecessary { get; set; }

        public bool IsElevationRequired { get; set; }

        public DateTimeOffset? AutoUpdateFrom { get; set; }
    }
}
