// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
using System;

namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    /// <summary>
    /// Base of a managed bootstrapper application. The engine host sets Command and calls Start,
    /// which runs the application's Run.
    /// </summary>
    public abstract class BootstrapperApplication
    {
        protected BootstrapperApplication()
        {
            Engine = new Engine(this);
        }

        public Engine Engine { get; }

        public Command Command { get; set; } = new Command(LaunchAction.Install, Display.Full);

        public event EventHandler<DetectCompleteEventArgs> DetectComplete;

        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        public event EventHandler<PlanCompleteEventArgs> PlanComplete;

        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        public void Start()
        {
            Run();
        }

        protected abstract void Run();

        protected internal virtual void OnDetectComplete(DetectCompleteEventArgs args)
        {
            DetectComplete?.Invoke(this, args);
        }

        protected internal virtual void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
        {
            DetectPackageComplete?.Invoke(this, args);
        }

        protected internal virtual void OnPlanComplete(PlanCompleteEventArgs args)
        {
            PlanComplete?.Invoke(this, args);
        }

        protected internal virtual void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            ApplyComplete?.Invoke(this, args);
        }
    }
}
