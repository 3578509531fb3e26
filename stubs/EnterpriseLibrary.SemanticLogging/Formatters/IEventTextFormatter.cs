// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters
{
    public interface IEventTextFormatter
    {
        void WriteEvent(EventEntry eventEntry, TextWriter writer);
    }
}
