using System.Runtime.Serialization;

using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.Logging;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace Galrito.CompactTalk.Framework.OrderManagement
{
    /// <summary>
    /// This delegate will be called if an order will change his state
    /// </summary>
    /// <param name="evt">Order, old and new state will be contained</param>
    public delegate void OnOrderStatusChanged( CTOrderStatusChangeEvent evt );

    /// <summary>
    /// This delegate will be called if an order changes its wait reason
    /// (when and why an order has to wait, if no exception situations occur)
    /// </summary>
    /// <param name="evt">pick order with the current state and wait reasons</param>
    public delegate void OnOrderWaitReasonChanged(CTOrderWaitReasonChangeEvent evt);

    /// <summary>
    /// This delegate is called when one ore more orders were added/deleted 
    /// to/from the order queue or when an order changed its priority.
    /// </summary>
    /// <param name="evt"></param>
    public delegate void OnQueueChanged(CTQueueChangeEvent evt);

    /// <summary>
    /// This event is called when the priority of the order changed
    /// </summary>
    /// <param name="evt"></param>
    public delegate void OnOrderPriorityChanged(CTOrderPriorityChangeEvent evt);

    /// <summary>
    /// This delegate will be called every time we need a operator acknowledge to carry out the operation specified in the CTAckRequestEvent
    /// (WaitReason must be evaluated to determine the exact operation necessary)
    /// </summary>
    /// <param name="evt"></param>
    public delegate void OnAckRequest(CTAckRequestEvent evt);

	/// <summary> 
    /// This enum defines the different modes any OrderManager can operate with.
	/// </summary>
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
	public enum OrderMode
	{
		/// <summary>
        /// "Tray In or Tray Out (Auftrag)" mode.
        /// 
        /// This is an incoming transportation request "Tray In", followed by an "Tray Out" request of the same tray.
        /// The order mode is used in the single order queues and in the optimization queue.
        /// This mode must be performed exactly and cannot be omitted.
		/// </summary>
		[EnumMember]
		IN,
		/// <summary>
        /// "Box Picking (Entnahme)" mode.
        /// This is a complete transportation request for an "Box Picking  (Entnahme)" operation order with attached "Tray In" and "Tray Out" operations. 
        /// The order mode is used in the multi order priority queues only.
        /// This mode must be performed exactly and cannot be omitted.
		/// </summary>
		[EnumMember]
		OUT,
		/// <summary>
        /// "Inventory (Bestandskorrektur)" mode.
        /// This is a complete transportation request for an "Inventory (Bestandskorrektur)" operation order with attached "Tray In" and "Tray Out" operations. 
        /// The order mode is used in the multi order priority queues only.
        /// This mode can be omitted if there is no capacity in the queue.
		/// </summary>
		[EnumMember]
		INV,
        /// <summary>
        /// OrderMode crosses the wire by name, so where BorrowOut and BorrowIn sit after INV does
        /// not matter to clients, but renaming any member breaks them.
        /// </summary>
        [EnumMember]
        BorrowOut, // This is an incoming transportation request but the destination opening has to be
                   // chosen dynamically. Is has a decay mode. It will be cancelled on call move ones.
        [EnumMember]
        BorrowIn, // This is an incoming transportation request but the target opening, the Galrito CT chooses out of the
                 // incoming request is configured to be a borrow-trays-in-opening. It has a decay mode and moves
                 // the trays immediately back on call move.
        Removal,
        Delivery,
        Service,
	}

    /// <summary>
    /// This enum defines the kinds of order queues.
    /// </summary>
    public enum OrderQueueMode
    {
        /// <summary>
        /// Per the OrderMode notes, IN is used in single-order queues and the optimization queue,
        /// while OUT and INV are used in multi-order priority queues only.
        /// </summary>
        MultiOrderPriority,
        SingleOrder,
    }

	/// <summary>
	/// This enum defines the possible states of an order
	/// </summary>
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
	public enum OrderStatus
	{
		/// <summary>
        /// State of an order when the HMI could not send it to the Galrito CT.
        /// (The CT may be NOT available)
		/// </summary>
		[EnumMember]
		Undefined,

		/// <summary>
        /// State of an order if the Galrito CT has rejected it because the order
        /// is syntactically wrong or the elevator not ready.
		/// </summary>
		[EnumMember]
		Refused,

		/// <summary>
        /// State of an order if it was accepted by the Galrito CT and put to its queue.
		/// </summary>
		[EnumMember]
		Posted,

        /// <summary>
        /// State of an order if it was selected by the Galrito CT's scheduler.
        /// </summary>
        [EnumMember]
        Selected,

        /// <summary>
        /// State of an order if the task manager start to get it done.
        /// </summary>
        [EnumMember]
        Sent,

        /// <summary>
        /// State of an order if the elevator will visit the order opening as the next one.
        /// </summary>
        [EnumMember]
        NextAtPlace,

        /// <summary>
        /// State of an order if it is at the target opening and waiting to be serviced by the operator.
        /// </summary>
        [EnumMember]
        AtPlace,

        /// <summary>
        /// State of an order if it was at the target opening and serviced by the operator at least once,
        /// but needs to be serviced again because it is refilled, marked as unfinished or setup to
        /// be done more than one time (the quantitiy is greater than 1).
        /// </summary>
        [EnumMember]
        WasAtPlace,

        /// <summary>
        /// State of an order after it was at a place in inventory mode and was acknowledged as done.
        /// The elevator ist in the way to store the tray back and the order is ready to receive the next order
        /// update (can be done not at order completition but a little earlier to optimize HMI performance).
        /// </summary>
        [EnumMember]
        Inventory,

        /// <summary>
        /// State of an order after it was at a place and acknowledged as done.
        /// The elevator ist in the way to store the tray back and the order is ready to receive the next order
        /// update (can be done not at order completition but a little earlier to optimize HMI performance).
        /// </summary>
        [EnumMember]
        TaskDone,

        /// <summary>
        /// A temporary state, occuring when the order execution is already done, but the tray stays
        /// at the destination opening because of some problems (e.g. tray or magazine beeing blocked).
        /// </summary>
        [EnumMember]
        TaskDoneStillAtPlace,

        /// <summary>
        /// A temporary state, occuring when the order execution is already done, but the tray stays
        /// at the destination opening because of some operator interaction is needed (e.g. tray repositioning).
        /// The order is already accepted, the elevator is not assigned any more.
        /// </summary>
        [EnumMember]
        AcceptedStillAtPlace,

        /// <summary>
        /// State of an order if it is accepted and removed from the Sent order queue.
		/// </summary>
		[EnumMember]
		Accepted,
        NewOrder = Posted,
        Closing = WasAtPlace,
        Done = TaskDone,
        Delivered = Accepted,

        /// <summary>
        /// State that orders enter when the Galrito CT is going to shut down and should shut down.
        /// All incomplete orders, i.e. orders in state Sent, are put to the Historical state and
        /// there are CT specific rules when exactly an order can be put to the Historical state
        /// and when it has to go through specific states before reaching Historical.
        ///
        /// All orders in the Accepted state shouuld be moved to the Historical state within
        /// the shut-down procedure of the Galrito CT software.
        ///
        /// Orders in the Historical state have no meaning and should not be used within
        /// the integration (even if they are accepted) as they could have been completed with wrong 
        /// configuration and quantity (not what was expected by the customer).  
        /// </summary>
        [EnumMember]
        Historical,
    }
    /// <summary>
    /// Interface to pass orders and acknowledges to the order handling.
    /// </summary>
    public interface ICommandHandlerSink
    {
		/// <summary>
		/// Subscribers receive the order with its old and new state on each change. Unlike the
		/// remote contract, this sink's AddToQueue returns the PickOrder and also takes source and
		/// nextTray. It throws when not connected or when sending to the queue fails, and transId
		/// must be unique.
		/// </summary>
		event OnOrderStatusChanged OnOrderStatusChanged;

        /// <summary>
        /// Adds an order to the queue.
        /// The transId must be unique.
        /// 
        /// This method will throw an exception in case of:
        ///  - Not connected to GalritoCT
        ///  - Could not send data to queue.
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
        /// <param name="source"></param>
        /// <param name="nextTray"></param>
        PickOrder AddToQueue(string transId, string elevatorId, int tray, string trayCoord, int opening, string artNo, string artDescr, OrderMode mode, int noReturnOfTray, int priority, string job, float quantity, string currentBoxName, string info1, string info2, string info3, string info4, string info5, bool activate, string source, int nextTray);

        ///<summary>
        ///This method is similar to the default AddToQueue method but requires that the complete box configuration
        ///is given with the call.
        ///</summary>
        PickOrder AddToQueueWithSingleBoxCoords(string transId, string elevatorId, int tray, string trayCoord, int opening, string artNo, string artDescr, OrderMode mode, int noReturnOfTray, int priority, string job, float quantity, string info1, string info2, string info3, string info4, string info5, bool activate, int xPos, int xSize, int yPos, int ySize, int para1, string para2, string source, int nextTray);

        /// <summary>
        /// This method acknowledges to an elevator service, that the queued order as performed.
        /// This method can be used be derived CTCommand objects
        /// </summary>
        /// <param name="elevatorId">Services are identified by their names.</param>
        /// <param name="opening">Every elevator service has an opening.</param>
        /// <param name="quantity">Additional information about the available amount of the article to be integrated.</param>
        /// <param name="usePanelQuantity">Flag to control wether to use the interface quantity of the panel or not.</param>
        void ExtAckOrder(string elevatorId, int opening, float quantity, bool usePanelQuantity);        

        /// <summary>
        /// Configures the box configuration for a certain tray.
        /// </summary>
        /// <param name="elevatorId">Elevator service name that transport the tray.</param>
        /// <param name="tray"></param>
        /// <param name="boxes"></param>
        void AddTrayConfig(string elevatorId, int tray, Galrito.CompactTalk.Framework.Devices.Box[] boxes);
        
        /// <summary>
        /// Is calling and trigger the reset process for the elevator device
        /// and its communication callbacks.
        /// 
        /// This method shall be called on error situations e.g. when several
        /// acknowledge or tray conditions are wrong or mistmatching.
        /// </summary>
        void ResetElevator(string elevatorId, int opening);
    };
}
