using System.Collections.Generic;
using Eldatix.AP.Presentation.Wizard.Item;

namespace Eldatix.AP.Presentation.Wizard.Controller
{
    /// <summary>
    /// Drives a wizard: the current step, moves between steps, and the done or cancel outcome.
    /// </summary>
    public interface IWizardController
    {
        IWizardItem CurrentItem { get; }

        WizardResult WizardResultState { get; }

        IEnumerable<IWizardItemData> GetHeaderAllCollection();

        IEnumerable<IWizardItemData> GetHeaderPreviousCollection();

        IEnumerable<IWizardItemData> GetHeaderNextCollection();

        bool Activate(string stateId);

        bool CanActivatePreviousState();

        bool CanActivateNextState();

        bool CanCancel();

        bool CanDone();

        void OnCancel();

        void OnDone();
    }
}
