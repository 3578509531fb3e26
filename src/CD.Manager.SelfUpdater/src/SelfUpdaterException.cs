/*
 * Exception thrown when the previous version cannot be restored after a failed update, with the
 * standard constructors including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.SelfUpdater
{
    [Serializable]
    public class SelfUpdaterException : Exception
    {
        public SelfUpdaterException() { }
        public SelfUpdaterException(string message) : base(message) { }
        public SelfUpdaterException(string message, Exception inner) : base(message, inner) { }
        protected SelfUpdaterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
