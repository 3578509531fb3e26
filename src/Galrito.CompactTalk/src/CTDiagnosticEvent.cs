/*
 * Serializable base for diagnostic events. The constructor stamps the local creation time, and the
 * KnownType list names the three subclasses a DataContractSerializer may meet behind a reference
 * typed as the base.
 */
using System;





using Galrito.CompactTalk.Framework.Devices;

using Galrito.CompactTalk.Framework.OrderManagement;

using Galrito.CompactTalk.Framework.Utilities;



namespace Galrito.CompactTalk

{
    [System.Runtime.Serialization.DataContract(Namespace = "http://compacttalk.example/CompactTalk")]
    [System.Runtime.Serialization.KnownType(typeof(CTOrderWaitReasonChangeEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTDemoModeChangedEvent))]
    [System.Runtime.Serialization.KnownType(typeof(CTLogEntryEvent))]
    public class CTDiagnosticEvent
    {
        public CTDiagnosticEvent()
        {
            // Deserialization does not run this constructor, so a received event keeps the stamp
            // carried in the data.
            this.Timestamp = System.DateTime.Now;
        }
        
        [System.Runtime.Serialization.DataMember()]		
        public DateTime Timestamp 
        {
            get;
            set; 
        }
    }
}
