/*
 * Base for installer steps: Plan lets a step work out its state, RequiresElevation reports whether
 * administrator rights are needed, and Execute runs the step's work only while IsEnabled is true.
 * Execute compares the count a step predicts with the number of progress messages it actually
 * reported, and logs any mismatch.
 */
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal abstract class InstallerStep
    {
        /// <summary>
        /// Counts the OnProgress calls made over the life of the instance.
        /// </summary>
        private int _trueStepCount = 0;
        protected readonly IInstallerContext Context;

        protected abstract void ExecuteInternal();

        internal abstract int GetProcessStepsCount();

        public bool IsEnabled { get; protected set; }

        protected InstallerStep(IInstallerContext context)
        {
            Context = context;
            IsEnabled = true;
        }

        public void Execute()
        {
            var stepName = GetType().Name;
            ManagerEventSource.Log.InstallationStepStartInfo(stepName);
            if (IsEnabled)
            {
                // The prediction is taken before execution, so it reflects the state the step
                // started from.
                var steps = GetProcessStepsCount();
                ExecuteInternal();
                if(steps != _trueStepCount)
                {
                    ManagerEventSource.Log.StepCountMismatch(stepName, steps, _trueStepCount);
                }
            }
            ManagerEventSource.Log.InstallationStepFinishInfo(stepName);
        }

        public virtual void Plan()
        {
        }

        public virtual bool RequiresElevation()
        {
            return false;
        }

        protected void OnProgress(string message)
        {
            // Each message advances the shared progress by one step and is counted toward the
            // mismatch check.
            _trueStepCount++;
            Context.ProgressStep();
            Context.ProgressMessage(message);
        }
    }
}
