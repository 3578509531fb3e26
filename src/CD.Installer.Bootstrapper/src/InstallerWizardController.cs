using System.Collections.Generic;
using Eldatix.AP.Presentation.Wizard;
using Eldatix.AP.Presentation.Wizard.Controller;
using Eldatix.AP.Presentation.Wizard.Controller.ResultValidator;
using Eldatix.AP.Presentation.Wizard.Controller.StateTransitionController;
using Eldatix.AP.Presentation.Wizard.Item;

namespace Eldatix.CD.Installer.Bootstrapper
{
    /// <summary>
    /// Implements IWizardController by handing navigation and header collections to the state
    /// transition controller and the cancel and done checks to the result validator. It also tracks
    /// the current item and the final result, which stays Unknown until OnCancel or OnDone is
    /// called.
    /// </summary>
    public class InstallerWizardController : IWizardController
    {
        private IWizardStateTransitionController transitionController;
        private IWizardResultValidator resultValidator;
        public IWizardItem CurrentItem { get; protected set; }

        public WizardResult WizardResultState { get; protected set; }

        public InstallerWizardController(IWizardStateTransitionController transitionController, IWizardResultValidator resultValidator)
        {
            this.transitionController = transitionController;
            this.resultValidator = resultValidator;
            // Starts on whatever item the transition controller reports as current.
            this.CurrentItem = transitionController.GetCurrent();
            this.WizardResultState = WizardResult.Unknown;
        }
        public IEnumerable<IWizardItemData> GetHeaderAllCollection()
        {
            return transitionController.GetHeaderAllCollection();
        }

        public IEnumerable<IWizardItemData> GetHeaderPreviousCollection()
        {
            return transitionController.GetHeaderPreviousCollection();
        }

        public IEnumerable<IWizardItemData> GetHeaderNextCollection()
        {
            return transitionController.GetHeaderNextCollection();
        }

        /// <summary>
        /// Compares stateId against the transition controller's current item, not CurrentItem. On a
        /// change it deactivates the old item, moves to the new state and activates the new item,
        /// in that order, and returns true; asking for the current state changes nothing and
        /// returns false.
        /// </summary>
        public virtual bool Activate(string stateId)
        {
            if (transitionController.GetCurrent().Id != stateId)
            {
                CurrentItem.Deactivate();
                CurrentItem = transitionController.SetNext(stateId);
                CurrentItem.Activate();
                return true;
            }

            return false;
        }

        public bool CanActivatePreviousState()
        {
            return transitionController.CanActivatePreviousState();
        }

        public bool CanActivateNextState()
        {
            return transitionController.CanActivateNextState();
        }

        public bool CanCancel()
        {
            return resultValidator.CanCancel();
        }

        public bool CanDone()
        {
            return resultValidator.CanDone();
        }

        /// <summary>
        /// Sets the result without consulting the validator; CanCancel and CanDone are separate
        /// queries.
        /// </summary>
        public void OnCancel()
        {
            WizardResultState = WizardResult.Cancel;
        }

        public void OnDone()
        {
            WizardResultState = WizardResult.Done;
        }
    }
}
