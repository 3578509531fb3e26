/*
 * Declares log severities from Debug to Fatal that can be serialized, and two logging delegates
 * that each take a single string.
 */
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Framework.Logging
{
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public enum Severity
    {
		[EnumMember]
        Debug,
		[EnumMember]
		Info,
		[EnumMember]
		Warning,
		[EnumMember]
		Error,
		[EnumMember]
		Fatal,
    }

    public delegate void WriteLogDelegate(string text);

    public delegate void WriteLogEvent(string text);
}
