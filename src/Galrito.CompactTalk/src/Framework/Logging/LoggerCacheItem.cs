/*
 * Immutable pair of a severity and the message text, after argument substitution, that Logger
 * queues while its cache threshold holds the message back, until Flush writes it out.
 */
namespace Galrito.CompactTalk.Framework.Logging
{
    public class LoggerCacheItem
    {
        private Severity m_Severity;
        private string m_Message;

        public LoggerCacheItem(Severity severity, string message)
        {
            m_Severity = severity;
            m_Message = message;
        }

        #region Properties
        public Severity Severity
        {
            get
            {
                return m_Severity;
            }
        }

        public string Message
        {
            get
            {
                return m_Message;
            }
        }
        #endregion
    }
}
