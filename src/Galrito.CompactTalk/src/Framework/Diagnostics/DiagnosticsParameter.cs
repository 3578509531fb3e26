/*
 * Diagnostics values that serialize as data contracts. The base stores an untyped Value, the
 * generic form reads it back as T, and the counter is an int parameter starting at zero that the
 * manager can reset.
 */
using System;
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Framework.Diagnostics
{
    /// <summary>
    /// KnownType lets a serialized counter be read back where the base type is declared.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    [KnownType(typeof(DiagnosticsCounter))]
    public class DiagnosticsParameter
    {
        public DiagnosticsParameter()
        {
        }

        public DiagnosticsParameter(String serviceId, String name)
        {
            this.ServiceId = serviceId;
            this.Name = name;
        }

        public DiagnosticsParameter(String serviceId, String name, Object defaultValue)
        {
            this.ServiceId = serviceId;
            this.Name = name;
            this.Value = defaultValue;
        }

        [DataMember]
        public string ServiceId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public object Value { get; set; }
    }

    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    public class DiagnosticsParameter<T> : DiagnosticsParameter
    {
        public DiagnosticsParameter()
        {
        }

        public DiagnosticsParameter(String serviceId, String name)
        {
            this.ServiceId = serviceId;
            this.Name = name;
        }

        /// <summary>
        /// Excluded from serialization, so only Value is written.
        /// </summary>
        [IgnoreDataMember]
        public T CurrentValue
        {
            // Convert.ChangeType lets a stored long 5 read back as int 5; a null Value with a
            // value-type T throws InvalidCastException.
            get { return (T)Convert.ChangeType(this.Value, typeof(T)); }
            set { this.Value = value; }
        }
    }

    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    public class DiagnosticsCounter : DiagnosticsParameter<int>
    {
        public DiagnosticsCounter()
        {
            // Both counter constructors start Value at 0, so Reset returns a counter to its
            // initial state.
            this.Value = 0;
        }

        public DiagnosticsCounter(String serviceId, String name)
            : base(serviceId, name)
        {
            this.CurrentValue = 0;
        }

        public void Reset()
        {
            this.CurrentValue = 0;
        }
    }
}
