using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines.Contracts
{
    /// <summary>
    /// Specifies an interface for a class that listens for events in the Vending Machine.
    /// </summary>
    public interface IAdapterEventListener
    {
        /// <summary>
        /// Adds context event to common event message queue
        /// </summary>
        /// <param name="stepName"></param>
        /// <param name="message"></param>
        void AddEvent(string stepName, string message);
    }

    /// <summary>
    /// Provides essential methods for communication with Vending Machines
    /// </summary>
    public interface IMachineAdapter : IDisposable
    {
        /// <summary>
        /// Gets adapter context object
        /// </summary>
        /// <returns>Context</returns>
        object GetContext();

        /// <summary>
        /// Initializes adapter object
        /// </summary>
        /// <param name="settings">Initialize context</param>
        /// <returns>True on success</returns>
        bool Initialize(InitializeSettings settings);

        /// <summary>
        /// Test if machine adapter object is initialized
        /// </summary>
        /// <returns>True if adapter is intialized</returns>
        bool IsInitialized(InitializeSettings request);

        /// <summary>
        /// Picks given set of products
        /// </summary>
        /// <param name="operationSettings">The set of pick locations</param>
        /// <returns>True on success</returns>
        bool PickMany(PickOperationSettings operationSettings);

        /// <summary>
        /// Performs an action on Device
        /// </summary>
        /// <param name="operationType">Operation type e.g. Open locations or Finish</param>
        /// <param name="operationSettings">Action parameters</param>
        /// <returns>True on success</returns>
        bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings);

        /// <summary>
        /// Fires an event when instance occures
        /// </summary>
        event EventHandler<MachineEvent> MachineEventOccured;

        /// <summary>
        /// Gets an error resource token
        /// </summary>
        string ErrorToken { get; }

        /// <summary>
        /// Gets or sets an error description
        /// </summary>
        string ErrorDescription { get; set; }

        /// <summary>
        /// Contains data used for error messages formatting
        /// </summary>
        Dictionary<string, string> ErrorData { get; set; }

        /// <summary>
        /// Clears error information
        /// </summary>
        void ClearErrors();
    }
}
