using System;
using System.Runtime.InteropServices;

namespace Eldatix.CD.Win32
{
    /// <summary>
    /// PROPERTYKEY: a property's format id and property id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropertyKey
    {
        private static readonly Guid AppUserModelFormatId = new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3");

        private readonly Guid _formatId;
        private readonly int _propertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            _formatId = formatId;
            _propertyId = propertyId;
        }

        public Guid FormatId => _formatId;

        public int PropertyId => _propertyId;

        /// <summary>PKEY_AppUserModel_ID</summary>
        public static PropertyKey AppUserModelId => new PropertyKey(AppUserModelFormatId, 5);

        /// <summary>PKEY_AppUserModel_RelaunchCommand</summary>
        public static PropertyKey AppUserModelRelaunchCommand => new PropertyKey(AppUserModelFormatId, 2);

        /// <summary>PKEY_AppUserModel_RelaunchDisplayNameResource</summary>
        public static PropertyKey AppUserModelRelaunchDisplayNameResource => new PropertyKey(AppUserModelFormatId, 4);
    }
}
