/*
 * Three diagnostic events derived from CTDiagnosticEvent: a change in an order's wait reason, a
 * switch of demo mode, and a free-text log entry. Each has a parameterless constructor for
 * serializers and one that fills its members. Both constructors chain to the base constructor,
 * which sets Timestamp.
 */
using Galrito.CompactTalk.Framework.OrderManagement;



namespace Galrito.CompactTalk

{
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTOrderWaitReasonChangeEvent : CTDiagnosticEvent
    {
        public CTOrderWaitReasonChangeEvent() { }

        /// <summary>
        /// The previous reason is kept as its own string beside a reference to the order, so the
        /// old value stays fixed even if the order object changes later.
        /// </summary>
        public CTOrderWaitReasonChangeEvent(string oldWaitReason, PickOrder order)
        {
            this.Order = order;
            this.OldWaitReason = oldWaitReason;
        }


        [System.Runtime.Serialization.DataMember()]
        public PickOrder Order
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember()]
        public string OldWaitReason
        {
            get;
            set;
        }

    }


    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTDemoModeChangedEvent : CTDiagnosticEvent
    {
        public CTDemoModeChangedEvent() { }

        public CTDemoModeChangedEvent(bool demoMode)
        {
            this.DemoMode = demoMode;
        }

        [System.Runtime.Serialization.DataMember()]
        public bool DemoMode
        {
            get;
            set;
        }

    }

    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    public class CTLogEntryEvent : CTDiagnosticEvent
    {
        public CTLogEntryEvent() { }

        /// <summary>
        /// The message is stored as given; null is accepted.
        /// </summary>
        public CTLogEntryEvent(string message)
        {
            this.Message = message;
        }

        [System.Runtime.Serialization.DataMember()]
        public string Message
        {
            get;
            set;
        }

    }

}
