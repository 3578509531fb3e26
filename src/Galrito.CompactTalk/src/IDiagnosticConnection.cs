using System;
using System.Linq;
using System.ServiceModel;
using Galrito.CompactTalk.Configuration;
using Galrito.CompactTalk.Framework.Logging;
using Galrito.CompactTalk.Framework.Diagnostics;

namespace Galrito.CompactTalk
{
    /// <summary>
    /// Diagnostic contract with its own event queue. ActivateEvents hands out the token that
    /// ReActivateEvents and PollForEvent take, and PollForEvent here returns CTDiagnosticEvent
    /// rather than CTEvent. Ping, GetDemoMode and SetLogThreshold mirror the command contract.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public interface IDiagnosticConnection 
    {
        [OperationContract]
        void Ping();

        [OperationContract]
        int[] GetOrderQueueInElevator( string elevatorId, int serviceOpening );

        [OperationContract]
        bool GetDemoMode();


        /// <summary>
        /// Sends event queue activation request to the service object
        /// 
        /// Return token that identifies event queue
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        Guid ActivateEvents();
    
        /// <summary>
        /// Puts event queue identified by token into the service object
        /// 
        /// Asks the service object to re-activate event queue
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [OperationContract]
        void ReActivateEvents( Guid token );

            /// <summary>
    /// Polls event queue indicated by token for an event. 
    /// 
    /// In case no events were found, waits until timeout occurs. 
    /// 
    /// Returns an array of CTEvent type 
    /// 
    /// Each CTEvent type object represents an event that occurred in the service object
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
        [OperationContract]
        CTDiagnosticEvent[] PollForEvent( Guid token );


    /// <summary>
    /// This methods sets the lower threshold for all log outputs
    /// </summary>
    /// <param name="threshold"></param>
    [OperationContract]
    void SetLogThreshold(Severity threshold);

    /// <summary>
    /// Method to request the current configuration from the framework configuration file.
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    SystemConfig GetConfiguration();

    /// <summary>
    /// Reads the diagnostics collections of the service at servicePath. ResetDiagnostics clears
    /// those same collections, so read them before resetting to keep the values.
    /// </summary>
    [OperationContract]
    DiagnosticsParameter[] GetDiagnosticsParameters(string servicePath);

    // Reset the contents of the diagnostics collections for the service of the given service path
    [OperationContract]
    void ResetDiagnostics(string servicePath);
    }
}
