namespace Eldatix.TorvaNia.Settings.Services
{
    using Autofac;

    using Eldatix.TorvaNia.ImportExport.Contracts;

    /// <summary>
    /// The SettingsDataTransferContext Context.
    /// </summary>
    public class SettingsDataTransferContext : DataTransferContextBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsDataTransferContext" /> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public SettingsDataTransferContext(IContainer container)
            : base("Settings")
        {
            // Both setting values and customer settings are transferred under the "Settings"
            // context, and each configuration receives the same container.
            this.RegisterEntity(new SettingValueConfiguration(container));
            this.RegisterEntity(new CustomerSettingsConfiguration(container));
        }
    }
}
