using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.Devices;
using Galrito.CompactTalk.Framework.Logging;

namespace Galrito.CompactTalk
{
    /// <summary>
    /// This enum defines the allowed protocols for the WCF communication to
    /// the CompactTalk server system.
    /// </summary>
    public enum CTProtocol
    {
        /// <summary>
        /// Interprocess communication (Named Pipe) must be used.
        /// </summary>
        IPC,
        /// <summary>
        /// TCP communication must be used.
        /// </summary>
        TCP,
        /// <summary>
        /// HTTP communication must be used.
        /// </summary>
        HTTP,
    };

    /// <summary>
    /// This enum defines the different kind of order queue change events.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public enum OrderQueueChangeType
    {
        /// <summary>
        /// Members go on the wire by name, so renaming one breaks existing clients while reordering
        /// them does not.
        /// </summary>
        [EnumMember]
        OrderAdded,
        [EnumMember]
        OrderDeleted,
        Removed = OrderDeleted,
    }

    /// <summary>
    /// Auxiliary event flow. ActivateEvents returns a token for one opening of one elevator. That
    /// token goes to PollForEvent, and together with the same elevator and opening to
    /// ReActivateEvents.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public interface IAuxiliaryConnection
    {
        /// <summary>
        /// Determines a simple connection to the auxiliary interface.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Sends event queue activation request for an opening of an elevator to the service object.
        /// </summary>
        /// <param name="elevatorId"></param>
        /// <param name="opening"></param>
        /// <returns> Token that identifies event queue.</returns>
        [OperationContract]
        Guid ActivateEvents(string elevatorId, int opening);

        /// <summary>
        /// Asks the service object to re-activate the event queue identified by token.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="elevatorId"></param>
        /// <param name="opening"></param>
        [OperationContract]
        void ReActivateEvents(Guid token, string elevatorId, int opening);

        /// <summary>
        /// Polls event queue indicated by token for events.
        /// </summary>
        /// <param name="token"></param>
        /// <returns> Array of events.</returns>
        [OperationContract]
        CTAuxiliaryEvent[] PollForEvent(Guid token);
    }

    /// <summary>
    /// Adds a token-based event queue to every ICommandConnection operation. ActivateEvents must be
    /// called first, because its Guid is the only link to the queue for ReActivateEvents,
    /// PollForEvent and PollForSingleEvent. PollForEvent can wait until its timeout when no event
    /// is queued, and a client receive timeout has to cover that wait.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public interface ICommandConnectionWithPolling : ICommandConnection
    {
        /// <summary>
        /// Sends event queue activation request to the service object.
        /// </summary>
        /// <returns> Token that identifies event queue.</returns>
        [OperationContract]
        Guid ActivateEvents();

        /// <summary>
        /// Puts event queue identified by token into the service object.
        /// Asks the service object to re-activate event queue.
        /// </summary>
        /// <param name="token"></param>
        [OperationContract]
        void ReActivateEvents(Guid token);

        /// <summary>
        /// Polls event queue indicated by token for an event. 
        /// In case no events were found, waits until timeout occurs. 
        /// 
        /// Returns an array of CTEvent type.
        /// Each CTEvent type object represents an event that occurred in the service object.
        /// </summary>
        /// <param name="token"></param>
        /// <returns> Array of events.</returns>
        [OperationContract]
        CTEvent[] PollForEvent(Guid token);

        /// <summary>
        /// This method is similiar to the default PollForEvent() but returns only one evnet
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [OperationContract]
        CTEvent PollForSingleEvent(Guid token);
    }


    /// <summary>
    /// Main client contract. Elevators are addressed in two ways: by elevatorId for orders, trays
    /// and elevator info, and by servicePath for pause, resume, returning trays, clearing queues,
    /// browsing and service state. GetElevatorInfoByServicePath needs the ServicePath from
    /// ElevatorInfo, not the elevator name. ReturnTrays expects the pick queues of that service to
    /// be empty first. WCF matches operations and their parameters by name, so renaming either
    /// breaks deployed clients. Changing the namespace shared by every contract here breaks them
    /// too. WCF also rejects two operations with the same name unless one is given an explicit
    /// Name.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public interface ICommandConnection
    {
        /// <summary>
        /// This method returns a string describing the version of the CompactTalk SW.
        /// </summary>
        /// <returns> Version identifier string</returns>
        [OperationContract]
        string GetVersion();

        /// <summary>
        /// Determines a simple connection to the command client interface.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Configures the box configuration for a certain tray.
        /// </summary>
        /// <param name="elevatorId">Elevator service name that transport the tray.</param>
        /// <param name="tray"></param>
        /// <param name="boxes"></param>
        [OperationContract]
        void AddTrayConfig( string elevatorId, int tray, Box[] boxes);

        /// <summary>
        /// Puts a pick order to the pick order queue of an elevator. The order has to contain the following informations:
        ///     Transport id
        ///     Elevator name, that shall perform the pick.
        ///     Tray number, which have to be transported.
        ///     Tray Coord
        ///     Opening number
        ///     Article number
        ///     Mode - Customer wants to In/Out/Inventory the tray
        ///     Return of Tray
        ///     Priority of the order
        ///     Quantity
        ///     Job name - Contains the information for which custormer this pick will executed
        ///     Current Box Name
        ///     Information 1
        ///     Information 2
        ///     Information 3
        ///     Information 4
        ///     Information 5
        /// </summary>
        /// <param name="transId"></param>
        /// <param name="elevatorId"></param>
        /// <param name="tray"></param>
        /// <param name="trayCoord"></param>
        /// <param name="opening"></param>
        /// <param name="artNo"></param>
        /// <param name="artDescr"></param>
        /// <param name="mode"></param>
        /// <param name="noReturnOfTray"></param>
        /// <param name="priority"></param>
        /// <param name="job"></param>
        /// <param name="quantity"></param>
        /// <param name="currentBoxName"></param>
        /// <param name="info1"></param>
        /// <param name="info2"></param>
        /// <param name="info3"></param>
        /// <param name="info4"></param>
        /// <param name="info5"></param>
        /// <param name="activate"></param>
        /// <returns></returns>
        [OperationContract]
        int AddToQueue(string transId, string elevatorId, int tray, string trayCoord, int opening, string artNo, string artDescr, OrderMode mode, int noReturnOfTray, int priority, string job, float quantity, string currentBoxName, string info1, string info2, string info3, string info4, string info5, bool activate);

        ///<summary>
        ///This method is similar to the AddToQueue method but it allows to set para informations directly for one single box
        ///</summary>
        [OperationContract]
        int AddToQueueWithSingleBoxCoords(string transId, string elevatorId, int tray, string trayCoord, int opening, string artNo, string artDescr, OrderMode mode, int noReturnOfTray, int priority, string job, float quantity, string info1, string info2, string info3, string info4, string info5, bool activate, int xPos, int xSize, int yPos, int ySize, int para1, string para2);

        /// <summary>
        /// Method to read all pick orders which are currently in the system.
        /// Completed pick orders are not covered.
        /// </summary>
        /// <returns> The current snapshot of the pick order queues.</returns>
        [OperationContract]
        PickOrder[] GetOrders();

        /// <summary>
        /// Returns the number of the currently active/uncompleted orders in the system.
        /// </summary>
        /// <returns>The order count.</returns>
        [OperationContract]
        int GetOrderCount();

        /// <summary>
        /// Delete a pick order from the pick order queues.
        /// </summary>
        /// <param name="orderId"> The order queue parameter.</param>
        [OperationContract]
        void DeleteOrder(int orderId);

        /// <summary>
        /// Return a pick order of the pick order queues.
        /// </summary>
        /// <param name="orderId"> The pick order whose content will be returned.</param>
        /// <returns> The queue element addressed by the orderId.</returns>
        [OperationContract]
        PickOrder GetOrder(int orderId);

        /// <summary>
        /// Set prioroty for an pick order in the queues.
        /// </summary>
        /// <param name="orderId"> The pick order.</param>
        /// <param name="priority"> The priority for the pick order.</param>
        [OperationContract]
        void SetPriority(int orderId, int priority);

        /// <summary>
        /// This method acknowledges to an elevator service, that the queued pick order as performed.
        /// </summary>
        /// <param name="elevatorId"> Services are identified by their names.</param>
        /// <param name="opening"> Every elevator service has an opening.</param>
        [OperationContract]
        void ExtAckOrder(string elevatorId, int opening, float quantity, bool usePanelQuantity);

        /// <summary>
        /// This method sets the elevator service in Pause. To continue execution of queued pick orders, the service must be set in Resume.
        /// </summary>
        /// <param name="servicePath"></param>
        [OperationContract]
        void PauseService(string servicePath);

        /// <summary>
        /// Reactivates an paused service.
        /// </summary>
        /// <param name="servicePath"></param>
        [OperationContract]
        void ResumeService(string servicePath);

        /// <summary>
        /// This method all trays that are still in the elevator service. Because this, it is mandatory to wait until pick queues of this service are empty. The trays be returned in the tray queue order.
        /// </summary>
        /// <param name="servicePath"></param>
        [OperationContract]
        void ReturnTrays(string servicePath);

        ///<summary>
        ///This method return all currently used trays in an specified elevator which have a corresponding order for the given opening.
        ///</summary>
        ///<param name="servicePath">The elevator queue on which the operation should be applied</param>
        ///<param name="opening">The ooening for which the trays shall be returned.</param>
        [OperationContract]
        void ReturnTraysByOpening(string servicePath, int opening);

        /// <summary>
        /// Method to read elevator information from the elevator services.
        /// </summary>
        /// <returns>Array of elevator informations, that are available.</returns>
        [OperationContract]
        ElevatorInfo[] GetElevatorInfo();


        /// <summary>
        /// This method reads the actually available elevator information of a given elevator.
        /// </summary>
        /// <param name="elevatorId">The elevator for which the information will be requested.</param>
        /// <returns>The elevator information.</returns>
        [OperationContract]
        ElevatorInfo GetSpecificElevatorInfo(string elevatorId);

        ///<summary>
        /// This method is similar to the GetElevatorInfo() method but acts for a specified elevator.
        /// IMPORTANT! Do not use the Name given at the constructor, but the ServicePath. Otherwise,
        /// the communication will be terminated due to reasons of naming space exceptions.
        /// </summary>
        /// <param name="servicePath"></param>
        /// <returns></returns>
        [OperationContract]
        ElevatorInfo[] GetElevatorInfoByServicePath(string servicePath);

        /// <summary>
        /// The method clears all orders whitehin the order queues of the specified
        /// ElevatorService.
        /// </summary>
        /// <param name="servicePath">The path of the ElevatorService.</param>
        [OperationContract]
        void ClearOrderQueue(string servicePath);

        /// <summary>
        /// The method clears all orders within the order queues of the specified
        /// ElevatorService, that are for the given ElevatorService.
        /// </summary>
        /// <param name="servicePath">The path of the ElevatorService.</param>
        /// <param name="opening">The opening for which the queue shall be cleared.</param>
        [OperationContract]
        void ClearOrderQueueByOpening(string servicePath, int opening);

        /// <summary>
        /// Method to check for the currently available amount of trays in an elevator.
        /// Result is the count of currently accessible trays in an elevators, excluding trays,
        /// which are not scanned_in or settled_in or borrowed out.
        /// </summary>
        /// <param name="elevatorId"> Name of the elevator service.</param>
        /// <returns> The amount of available trays.</returns>
        [OperationContract]
        int GetTrayCount(string elevatorId);

        /// <summary>
        /// Method to check for the total amount of trays in an elevator. The result is the number of maximum assignable trays in the elevator will return. This method will return trays that aren’t existent or not scanned in or borrowed out in the elevator.
        /// </summary>
        /// <param name="elevatorId"></param>
        /// <returns> The maximum amount of trays of an elevator.</returns>
        [OperationContract]
        int GetMaxTrayCount(string elevatorId);

        /// <summary>
        /// Method to receive information about a tray in an elevator.
        /// </summary>
        /// <param name="elevatorId"></param>
        /// <param name="tray"></param>
        /// <returns> Current state of tray informations.</returns>
        [OperationContract]
        Tray GetTray( string elevatorId, int tray );

        ///<summary>
        ///This method sets an order to the end of the queue. It will set the elevator at the end of the Queue
        ///if the order was activated earlier.
        ///</summary>
        ///<param name="orderId"></param>
        ///<param name="active"></param>
        [OperationContract]
        void ActivateOrder(int orderId, bool active);

        ///<summary>
        ///This method returns the first order for a given elevator service, that exists for a given opening.
        ///</summary>
        ///<param name="elevatorId">The name of the elevator.</param>
        ///<param name="opening">The opening for which the order should be returned.</param>
        ///<returns>The enqueued object or null, if there was no order enqueued for the given opening.</returns>
        [OperationContract]
        PickOrder GetOrderAtOpening(string elevatorId, int opening);

        /// <summary>
        /// This methods sets the lower threshold for all log output.
        /// </summary>
        /// <param name="threshold"></param>
        [OperationContract]
        void SetLogThreshold(Severity threshold);

        /// <summary>
        /// The method browses the given service path and asks the child services
        /// for publically available states (e.g. error states).
        ///
        /// The service path must be given in such a way to find the respective service from
        /// the current ServiceManager on, e.g:
        /// The current ServiceManager is Elevator1 and the target is ControlCenter. Than the
        /// service path would be ControlCenter.
        /// </summary>
        /// <param name="servicePath">Service path to browse.</param>
        /// <returns>The serive descriptor of the browsed element (and all child elements if childs exist).</returns>
        [OperationContract]
        ServiceDescriptor BrowseServices(string servicePath);

        /// <summary>
        /// Determins the current ServiceState for a certain service.
        /// </summary>
        /// <param name="servicePath">The path to check for its state.</param>
        /// <returns> The state of the service.</returns>
        [OperationContract]
        ServiceState GetServiceState(string servicePath);

        /// <summary>
        /// Checks wether the given encrypted license function is available or not.
        /// 
        /// If the method is called without an actual function string, a full check for license availability
        /// is performed.
        /// 
        /// </summary>
        /// <param name="function">The license function to be checked or empty for a full check.</param>
        /// <returns>True if the function is available, false otherwise.</returns>
        [OperationContract]
        bool IsLicenseFunctionAvailable(string function);

        /// <summary>
        /// The method confirms that the acknowledge for an order was sent to the caller.
        /// </summary>
        /// <param name="orderId">The id of the order for which the confirm counts.</param>
        [OperationContract]
        void ConfirmOrderAck(int orderId);

        /// <summary>
        /// The method deletes all incomplete orders (orders in state *Sent*) 
        /// for which the query produces a boolean *false*.
        /// 
        /// The query must follow the MongoDB query format. E.g.
        /// { "field" : "value", "field2" : "value3", "inner" : {"field4" : "value5" }}
        ///
        /// Fields to be queried are:
        ///     Id, Mode (e.g. IN), Status (e.g. SENT), Job, ArticleNo, TransId,
        ///     Tray, NoReturnOfTray, Quantity, ProjectedQuantity>, InventPriority, Initialized, Source,
        ///     ElevatorId, CreationTime, SourceTime>, Priority, OrderInitialized>,
        ///     OpeningDef|ElevatorId, OpeningDef|Opening, TrayPosition|TrayNo, TrayPosition|TrayCoord,
        ///     TrayPosition|TrayCoord2, BoxSelectionOrder|EntryType, BoxSelectionOrder|ArticleNo, 
        ///     BoxSelectionOrder|BoxName, BoxSelectionOrder|Qty, BoxSelectionOrder|Info1,
        ///     BoxSelectionOrder|Info2, BoxSelectionOrder|Info3, BoxSelectionOrder|Info4,
        ///     BoxSelectionOrder|Info5
        ///
        /// Examples:
        /// 
        /// Delete all orders of article 1003504474
        ///     { "ArticleNo" : "1003504474" }
        ///
        /// Delete all orders of tray number 22
        ///     { "Tray" : 22 }
        /// }
        /// </summary>
        /// <param name="condition">The query</param>
        /// <returns>The number of deleted orders.</returns>
        [OperationContract]
        int DeleteOrdersByCondition(string condition);

        /// <summary>
        /// This method sets*change configuration to already enqueued order, so that the box selection information
        /// of the order can be changed, without knowing the configuration in the ERP database.
        /// </summary>
        /// <param name="orderId">The id of the order for which the box configuration shall be changed.</param>
        /// <param name="xPos">The x coordinate of the box.</param>
        /// <param name="xSize">The width of the box.</param>
        /// <param name="yPos">The y coordinate of the box.</param>
        /// <param name="ySize">The height of the box.</param>
        /// <param name="para1">Parameter 1 for the picking strategy.</param>
        /// <param name="para2">Parameter 2 for the picking strategy.</param>
        [OperationContract]
        void SetSingleBoxConfigOnOrder(int orderId, int xPos, int xSize, int yPos, int ySize, int para1, string para2);

        /// <summary>
        /// Method to receive an order state based by the order's trans ID.
        /// </summary>
        /// <param name="transId">The trans ID which shall be applied</param>
        /// <returns></returns>
        [OperationContract]
        PickOrder GetOrderByTransId(string transId);

        ///<summary>
        ///This method returns the current state of all trays of an elevator.
        ///</summary>
        ///<param name="elevatorId"></param>
        [OperationContract]
        Tray[] GetTrays(string elevatorId);

        ///<summary>
        ///This method returns if the system runs in simulation mode.
        ///</summary>
        [OperationContract]
        bool GetDemoMode();
    }
}
