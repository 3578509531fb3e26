using System.Collections.Generic;
using Eldatix.AP.Presentation.Wizard.Item;

namespace Eldatix.AP.Presentation.Wizard.Controller.StateTransitionController
{
    /// <summary>
    /// Holds the wizard's steps and the current one; SetNext moves to the step with the given id.
    /// </summary>
    public interface IWizardStateTransitionController
    {
        IWizardItem GetCurrent();

        IWizardItem SetNext(string stateId);

        IEnumerable<IWizardItemData> GetHeaderAllCollection();

        IEnumerable<IWizardItemData> GetHeaderPreviousCollection();

        IEnumerable<IWizardItemData> GetHeaderNextCollection();

        bool CanActivatePreviousState();

        bool CanActivateNextState();
    }
}
