/*
 * Builds an installation plan from the source location in the global configuration. Each step is
 * handed to the injected installer, and the installer's planner and application source are passed
 * back to the caller.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Eldatix.CD.Manager.Applications;

namespace Eldatix.CD.Manager.Installation
{
    [Export]
    public class AutomaticInstaller
    {
        private readonly IInstaller _installer;
        /// <summary>
        /// Read once in the constructor, so a later change to the configuration does not reach this
        /// instance.
        /// </summary>
        private readonly string _source;

        [ImportingConstructor]
        public AutomaticInstaller(IInstaller installer, Eldatix.CD.Manager.Configuration.GlobalConfiguration globalConfiguration)
        
        {
            _installer = installer;
            _source = globalConfiguration.InstallerSettings.SourceLocation;
        }

        /// <summary>
        /// The order matters: the source must be seeded before Plan runs, and the SQL Server
        /// package filter works on the result of Plan.
        /// </summary>
        public async Task<Eldatix.CD.Manager.Planner.InstallationPlanner> Plan(System.Func<IApplicationSource, IApplicationSource> getApplicationSourceProxy)
        {
            // seed installation/upgrade process  with data
             await _installer.SetNewInstallationSourceAsync(_source, getApplicationSourceProxy);

            // plan installation
            _installer.Plan();

            _installer.InstallationPlanner.FilterOutSqlServerPackageIfNeccessary();

            // return plan
            return _installer.InstallationPlanner;
        }


        public IApplicationSource ApplicationSource
        {
            get
            {
                return _installer.ApplicationSource;
            }
        }
    }
}
