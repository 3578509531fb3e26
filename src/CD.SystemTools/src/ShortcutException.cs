/*
 * Exception type for shortcut errors, with the usual constructors: no arguments, a message, or a
 * message with an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.SystemTools
{
    [Serializable]
    public class ShortcutException : Exception
    {
        public ShortcutException()
        {
        }

        public ShortcutException(string message) : base(message)
        {
        }

        public ShortcutException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the Serializable attribute relies on.
        /// </summary>
        protected ShortcutException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }

    }
}
