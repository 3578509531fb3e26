/*
 * Defines a serializable auxiliary event base whose constructor stamps the local creation time,
 * and one subclass that carries an order, a tray layout and an action string. The KnownType
 * attribute on the base lets a DataContractSerializer handle the subclass behind a member typed as
 * the base.
 */
using System;





using Galrito.CompactTalk.Framework.Devices;

using Galrito.CompactTalk.Framework.OrderManagement;



namespace Galrito.CompactTalk

{
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    [System.Runtime.Serialization.KnownType(typeof(CTDoActionEvent))]
    public class CTAuxiliaryEvent
    {
        public CTAuxiliaryEvent()
        {
            // DataContractSerializer skips constructors when reading, so a deserialized event
            // keeps the stamp from the serialized data.
            this.Timestamp = System.DateTime.Now;
        }

        [System.Runtime.Serialization.DataMember()]
        public DateTime Timestamp
        {
            get;
            set;
        }
    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTDoActionEvent : CTAuxiliaryEvent
    {
        public CTDoActionEvent() { }

        public CTDoActionEvent(PickOrder order, Box[] trayConfig, string action)
        {
            this.Order = order;
            // The array reference is stored, not copied, so changes the caller makes to it
            // afterwards show in the event.
            this.TrayConfig = trayConfig;
            this.Action = action;
        }

        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember()]
        public Box[] TrayConfig
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember()]
        public string Action
        {
            get;
            set;
        }
    }
}
