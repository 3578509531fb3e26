/*
 * Replaces the installed-applications repository contents with the currently requested
 * applications and saves it. Any application already recorded under the same name keeps its
 * original InstalledOn date.
 */
using System.Linq;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SaveApplicationStateStep : InstallerStep
    {
        public SaveApplicationStateStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.UpdatingConfiguration);

            // ToDictionary throws ArgumentException if two requested applications share a Name;
            // the same applies to stored entries on the next line.
            var toBeInstalled = Context.ApplicationSource.GetRequestedApplications().Select(x => x.ToInstalledApplication())
                .ToDictionary(x => x.Name, x => x);
            var alreadyInstalled = Context.InstalledApplicationsRepository.GetAll().ToDictionary(x => x.Name, x => x);

            // Clearing first drops applications that are no longer requested. Their data was
            // already copied into alreadyInstalled, so the dates are still available below.
            Context.InstalledApplicationsRepository.Clear();

            foreach (var application in toBeInstalled)
            {
                if (alreadyInstalled.TryGetValue(application.Key, out var available))
                {
                    // For example, a stored "A" keeps its first-install date, while a new "B"
                    // keeps whatever date ToInstalledApplication gave it.
                    application.Value.InstalledOn = available.InstalledOn;
                }

                Context.InstalledApplicationsRepository.Add(application.Value);
                ManagerEventSource.Log.ApplicationStateSaved(application.Key);
            }

            Context.InstalledApplicationsRepository.Save();
        }
    }
}
