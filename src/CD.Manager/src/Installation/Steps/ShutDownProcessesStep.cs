/*
 * Shuts down the running host processes through the processes controller. The step fails with a
 * localized exception when ShutDownHosts returns false.
 */
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class ShutDownProcessesStep : InstallerStep
    {
        public ShutDownProcessesStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.ShuttingDownHosts);
            if (!Context.ProcessesController.ShutDownHosts())
            {
                throw new System.Exception(LocalizedStrings.KillingProcessesFailed);
            }
        }

        /// <summary>
        /// If checking for elevation throws, the error is logged and elevation is assumed to be
        /// required rather than letting the exception propagate.
        /// </summary>
        public override bool RequiresElevation()
        {
            try
            {
                return Context.ProcessesController.RequiresElevation();
            }
            catch (System.Exception ex)
            {
                ManagerEventSource.Log.ElevationDetectionFailed(ex.Message);
                return true;
            }
        }
    }
}
