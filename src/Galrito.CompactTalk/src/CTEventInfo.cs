/*
 * Defines the serializable event hierarchy rooted at CTEvent. Each subclass reports one change: an
 * order's status, priority or queue state, a service state, an opening's mode or user, a tray's
 * weight or height, a returned order, or the set of stop codes. The base constructor gives every
 * event a local timestamp, and the KnownType list on CTEvent lets a DataContractSerializer carry
 * any of them through a member typed as CTEvent. CTEvent.ToString builds a one-line text by
 * reflection. The order-carrying events override it only to pass a short list of property names to
 * Utility.ObjectToString along with the order.
 */
using System;

using System.Collections.Generic;




using Galrito.CompactTalk.Framework.Devices;

using Galrito.CompactTalk.Framework.OrderManagement;

using Galrito.CompactTalk.Framework.Utilities;



namespace Galrito.CompactTalk

{
    /// <summary>
    /// Each subclass in this file must appear in this KnownType list; a DataContractSerializer
    /// given an unlisted derived type through a CTEvent-typed member rejects it.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    [System.Runtime.Serialization.KnownType(typeof(CTOrderStatusChangeEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTOrderPriorityChangeEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTQueueChangeEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTServiceStateChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTAckRequestEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTOpeningModeChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTOpeningUserChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTTrayWeightChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTTrayHeightChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTOrderReturnedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTStopCodesChangedEvent))]
    public class CTEvent
    {
        public CTEvent()
        {
            // This is local time at construction; on deserialization the constructor does not run
            // and the sent value is restored instead.
            this.Timestamp = System.DateTime.Now;
        }
        
        [System.Runtime.Serialization.DataMember()]		
        public DateTime Timestamp 
        {
            get;
            set; 
        }

        /// <summary>
        /// Renders 'TypeName : Prop = value, Prop = value' from every public instance property,
        /// including the inherited Timestamp, and skips any property marked IgnoreDataMember.
        /// Subclasses without their own override use this method. For example, new
        /// CTTrayWeightChangedEvent("E1", 3, 250) gives text like 'CTTrayWeightChangedEvent :
        /// ElevatorId = E1, Tray = 3, Weight = 250, Timestamp = ...', with the pairs in whatever
        /// order reflection returns.
        /// </summary>
        public override string ToString() {
            Type t = this.GetType();
            // GetProperties promises no particular order, so code reading this text cannot rely on
            // the position of any pair.
            System.Reflection.PropertyInfo[] pis = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            string s = t.Name + " : ";
            for( int i=0; i < pis.Length; i++) {
                System.Reflection.PropertyInfo pi = pis[i];
                // A property marked IgnoreDataMember is left out of the text, just as it is left
                // out of serialization.
                if (pi.GetCustomAttributes(typeof(System.Runtime.Serialization.IgnoreDataMemberAttribute), false).Length == 0) { 
                    // Non-enum types whose full name starts with Galrito.CompactTalk, such as
                    // PickOrder, go to Utility.ObjectToString and are wrapped in parentheses.
                    // Enums fall to the plain branch below.
                    if (pi.PropertyType.FullName.StartsWith("Galrito.CompactTalk") && ! pi.PropertyType.IsEnum) { 
                        // Index 0 of the property array is written without the leading ', ' that
                        // every later index gets.
                        if (i !=0)
                            s += ", " + pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false) + ")";
                        else
                            s += pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false) + ")";
                    } else {
                        string name = pi.Name;
                        // On this branch a null value of any type prints as '<null>'. Value types
                        // print through their own ToString, so a bool gives True or False and
                        // Timestamp, a System.DateTime, prints its date and time.
                        string value = "<null>";
                        object objVal = pi.GetValue(this, null);
                        if (objVal != null) {
                            value = objVal.ToString();
                        }
                        if (i != 0)
                            s += ", " + name + " = " + value;
                        else
                            s += name + " = " + value;
                    }
                }
            }
            // If every property is ignored, the result is just the type name followed by ' : '.
            return s;
        }


    }


    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTQueueChangeEvent : CTEvent
    {
        public CTQueueChangeEvent() { }

        /// <summary>
        /// Both values are stored as given; a null order is kept and reaches Utility.ObjectToString
        /// as null when the event is printed.
        /// </summary>
        public CTQueueChangeEvent(OrderQueueChangeType changeType, PickOrder order)
        {
            this.ChangeType = changeType;
            this.Order = order;
        }

        [System.Runtime.Serialization.DataMember()]
        public OrderQueueChangeType ChangeType 
        {  
            get;
            set; 
        }

        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order  
        {  
            get;
            set; 
        }
        
        /// <summary>
        /// Same walk as CTEvent.ToString, except that Utility.ObjectToString receives the names Id
        /// and TransId as extra arguments when rendering the order.
        /// </summary>
        public override string ToString() {
            Type t = this.GetType();
            System.Reflection.PropertyInfo[] pis = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            string s = t.Name + " : ";
            for( int i=0; i < pis.Length; i++) {
                System.Reflection.PropertyInfo pi = pis[i];
                if (pi.GetCustomAttributes(typeof(System.Runtime.Serialization.IgnoreDataMemberAttribute), false).Length == 0) { 
                    // ChangeType takes the plain branch whenever OrderQueueChangeType is an enum,
                    // as does Timestamp.
                    if (pi.PropertyType.FullName.StartsWith("Galrito.CompactTalk") && ! pi.PropertyType.IsEnum) { 
                        if (i !=0)
                            s += ", " + pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId") + ")";
                        else
                            s += pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId") + ")";
                    } else {
                        string name = pi.Name;
                        string value = "<null>";
                        object objVal = pi.GetValue(this, null);
                        if (objVal != null) {
                            value = objVal.ToString();
                        }
                        if (i != 0)
                            s += ", " + name + " = " + value;
                        else
                            s += name + " = " + value;
                    }
                }
            }
            return s;
        }
    }



    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTOrderStatusChangeEvent : CTEvent
    {
        public CTOrderStatusChangeEvent() { }

        /// <summary>
        /// The previous status is stored by value beside a reference to the order, so the old value
        /// stays fixed while later changes to the order show through Order.
        /// </summary>
        public CTOrderStatusChangeEvent(PickOrder order, Galrito.CompactTalk.Framework.OrderManagement.OrderStatus oldStatus)
        {
            this.Order = order;
            this.OldStatus = oldStatus;
        }

        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order 
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember()]
        public Galrito.CompactTalk.Framework.OrderManagement.OrderStatus OldStatus 
        {
            get;
            set;
        }

        /// <summary>
        /// Same walk as CTEvent.ToString, but the order is rendered with the extra names Id,
        /// TransId and Status passed to Utility.ObjectToString.
        /// </summary>
        public override string ToString() {
            Type t = this.GetType();
            System.Reflection.PropertyInfo[] pis = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            string s = t.Name + " : ";
            for( int i=0; i < pis.Length; i++) {
                System.Reflection.PropertyInfo pi = pis[i];
                if (pi.GetCustomAttributes(typeof(System.Runtime.Serialization.IgnoreDataMemberAttribute), false).Length == 0) { 
                    if (pi.PropertyType.FullName.StartsWith("Galrito.CompactTalk") && ! pi.PropertyType.IsEnum) { 
                        if (i !=0)
                            s += ", " + pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId", "Status") + ")";
                        else
                            s += pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId", "Status") + ")";
                    } else {
                        string name = pi.Name;
                        string value = "<null>";
                        object objVal = pi.GetValue(this, null);
                        if (objVal != null) {
                            value = objVal.ToString();
                        }
                        if (i != 0)
                            s += ", " + name + " = " + value;
                        else
                            s += name + " = " + value;
                    }
                }
            }
            return s;
        }

    }


    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTOrderPriorityChangeEvent : CTEvent
    {
        public CTOrderPriorityChangeEvent() {}

        /// <summary>
        /// Only the order is carried; no previous priority is stored, so a reader sees the order's
        /// state at the moment it reads it.
        /// </summary>
        public CTOrderPriorityChangeEvent(PickOrder order)
        {
            this.Order = order;
        }

        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Same walk as CTEvent.ToString, passing Id, TransId and Priority to
        /// Utility.ObjectToString for the order.
        /// </summary>
        public override string ToString() {
            Type t = this.GetType();
            System.Reflection.PropertyInfo[] pis = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            string s = t.Name + " : ";
            for( int i=0; i < pis.Length; i++) {
                System.Reflection.PropertyInfo pi = pis[i];
                if (pi.GetCustomAttributes(typeof(System.Runtime.Serialization.IgnoreDataMemberAttribute), false).Length == 0) { 
                    if (pi.PropertyType.FullName.StartsWith("Galrito.CompactTalk") && ! pi.PropertyType.IsEnum) { 
                        if (i !=0)
                            s += ", " + pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId", "Priority") + ")";
                        else
                            s += pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId", "Priority") + ")";
                    } else {
                        string name = pi.Name;
                        string value = "<null>";
                        object objVal = pi.GetValue(this, null);
                        if (objVal != null) {
                            value = objVal.ToString();
                        }
                        if (i != 0)
                            s += ", " + name + " = " + value;
                        else
                            s += name + " = " + value;
                    }
                }
            }
            return s;
        }

    }

    /// <summary>
    /// This class has no ToString override, so CTEvent.ToString renders it. ServiceDescriptor,
    /// whose full type name starts with Galrito.CompactTalk, goes through Utility.ObjectToString;
    /// the two states do too unless ServiceState is an enum.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTServiceStateChangedEvent : CTEvent
    {
        public CTServiceStateChangedEvent() { }

        /// <summary>
        /// errorText is stored as given and may be null; CTEvent.ToString then prints 'ErrorText =
        /// &lt;null&gt;'.
        /// </summary>
        public CTServiceStateChangedEvent(Galrito.CompactTalk.Framework.Services.ServiceDescriptor descriptor
          , Galrito.CompactTalk.Framework.Services.ServiceState oldState
          , Galrito.CompactTalk.Framework.Services.ServiceState newState
          , string errorText)
        {
            this.ServiceDescriptor = descriptor;
            this.OldState = oldState;
            // Both the old and the new state are kept, so the event describes the transition on
            // its own.
            this.NewState = newState;
            this.ErrorText = errorText;
        }

        [System.Runtime.Serialization.DataMember()]
        public Galrito.CompactTalk.Framework.Services.ServiceDescriptor ServiceDescriptor 
        {  
            get;
            set; 
        }

        [System.Runtime.Serialization.DataMember()]
        public Galrito.CompactTalk.Framework.Services.ServiceState OldState
        {  
            get;
            set; 
        }

        [System.Runtime.Serialization.DataMember()]
        public Galrito.CompactTalk.Framework.Services.ServiceState NewState  
        {  
            get;
            set; 
        }

        [System.Runtime.Serialization.DataMember()]
        public string ErrorText
        {  
            get;
            set;
        }

    }
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTAckRequestEvent : CTEvent
    {
        public CTAckRequestEvent() { }

        public CTAckRequestEvent(PickOrder order)
        {
            this.Order = order;
        }

        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order 
        {
            get;
            set;
        }

        /// <summary>
        /// Same walk as CTEvent.ToString, passing Id and TransId to Utility.ObjectToString for the
        /// order, as CTQueueChangeEvent does.
        /// </summary>
        public override string ToString() {
            Type t = this.GetType();
            System.Reflection.PropertyInfo[] pis = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            string s = t.Name + " : ";
            for( int i=0; i < pis.Length; i++) {
                System.Reflection.PropertyInfo pi = pis[i];
                if (pi.GetCustomAttributes(typeof(System.Runtime.Serialization.IgnoreDataMemberAttribute), false).Length == 0) { 
                    if (pi.PropertyType.FullName.StartsWith("Galrito.CompactTalk") && ! pi.PropertyType.IsEnum) { 
                        if (i !=0)
                            s += ", " + pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId") + ")";
                        else
                            s += pi.Name + " = ( " + Galrito.CompactTalk.Framework.Utilities.Utility.ObjectToString(pi.GetValue(this, null), false, "Id", "TransId") + ")";
                    } else {
                        string name = pi.Name;
                        string value = "<null>";
                        object objVal = pi.GetValue(this, null);
                        if (objVal != null) {
                            value = objVal.ToString();
                        }
                        if (i != 0)
                            s += ", " + name + " = " + value;
                        else
                            s += name + " = " + value;
                    }
                }
            }
            return s;
        }

    }



    /// <summary>
    /// Carries the elevator, the opening number, the OpeningMode and whether that mode is enabled;
    /// CTEvent.ToString renders it.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]

    public class CTOpeningModeChangedEvent : CTEvent
    {
        public CTOpeningModeChangedEvent() { }

        /// <summary>
        /// An opening is identified by elevator id plus opening number. The constructor stores the
        /// values without checking them against any configured number of openings.
        /// </summary>
        public CTOpeningModeChangedEvent(string elevatorId, int opening, Galrito.CompactTalk.Framework.Devices.OpeningMode mode, bool enabled)
        {
            this.ElevatorId = elevatorId;
            this.Opening = opening;
            this.Mode = mode;
            this.Enabled = enabled;
        }

        [System.Runtime.Serialization.DataMember()]
        public string ElevatorId
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Opening
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public Galrito.CompactTalk.Framework.Devices.OpeningMode Mode
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public bool Enabled
        { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]

    public class CTOpeningUserChangedEvent : CTEvent
    {
        public CTOpeningUserChangedEvent() { }

        /// <summary>
        /// User is stored as given; a null user prints as '&lt;null&gt;' through CTEvent.ToString.
        /// </summary>
        public CTOpeningUserChangedEvent(string elevatorId, int opening, string user)
        {
            this.ElevatorId = elevatorId;
            this.Opening = opening;
            this.User = user;
        }

        [System.Runtime.Serialization.DataMember()]
        public string ElevatorId
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Opening
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string User
        { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTTrayWeightChangedEvent : CTEvent
    {
        public CTTrayWeightChangedEvent() { }

        /// <summary>
        /// Tray and weight are stored unchecked, so zero or negative values pass through.
        /// </summary>
        public CTTrayWeightChangedEvent(string elevatorId, int tray, int weight)
        {
            this.ElevatorId = elevatorId;
            this.Tray = tray;
            this.Weight = weight;
        }

        [System.Runtime.Serialization.DataMember()]
        public string ElevatorId
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Tray
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Weight
        { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTTrayHeightChangedEvent : CTEvent
    {
        public CTTrayHeightChangedEvent() { }

        /// <summary>
        /// Same layout as the weight event, with Height in place of Weight; the values also pass
        /// unchecked.
        /// </summary>
        public CTTrayHeightChangedEvent(string elevatorId, int tray, int height)
        {
            this.ElevatorId = elevatorId;
            this.Tray = tray;
            this.Height = height;
        }

        [System.Runtime.Serialization.DataMember()]
        public string ElevatorId
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Tray
        { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int Height
        { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTOrderReturnedEvent : CTEvent
    {
        public CTOrderReturnedEvent() { }

        /// <summary>
        /// The order is named by OrderId and TransId rather than by a PickOrder reference. As a
        /// result, CTEvent.ToString prints all three members directly through the plain branch.
        /// </summary>
        public CTOrderReturnedEvent(int orderId, string transId, float ackQuantity)
        {
            this.OrderId = orderId;
            this.TransId = transId;
            this.AckQuantity = ackQuantity;
        }

        [System.Runtime.Serialization.DataMember()]
        public int OrderId { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string TransId { get; set; }

        /// <summary>
        /// As a float, AckQuantity keeps fractional quantities. Its ToString uses the current
        /// culture's decimal separator.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public float AckQuantity { get; set; }

    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTStopCodesChangedEvent : CTEvent
    {
        /// <summary>
        /// The parameterless constructor starts with an empty list, so StopCodes is not null on a
        /// freshly built event. DataContractSerializer skips this constructor, so a received event
        /// holds whatever list was sent, null included.
        /// </summary>
        public CTStopCodesChangedEvent() 
        {
            this.StopCodes = new List<Galrito.CompactTalk.Framework.Devices.StopCode>();
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy, and accepts null.
        /// </summary>
        public CTStopCodesChangedEvent(List<Galrito.CompactTalk.Framework.Devices.StopCode> stopCodes)
        {
            this.StopCodes = stopCodes;
        }

        /// <summary>
        /// In CTEvent.ToString a List takes the plain branch because its full type name starts with
        /// System.Collections.Generic. List.ToString then yields the type name, not the individual
        /// codes.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public List<Galrito.CompactTalk.Framework.Devices.StopCode> StopCodes { get; set; }
    }
}
