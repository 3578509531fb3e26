/*
 * Base exception for script execution failures. It carries the path of the script file involved,
 * and that path is written and read under the ScriptFile key during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.PowerShell
{
    [Serializable]
    public class PowerShellException : Exception
    {
        private const string Key_ScriptFile = "ScriptFile";

        public PowerShellException()
            : base()
        {
        }

        public PowerShellException(string message)
            : base(message)
        {
        }

        public PowerShellException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Reads ScriptFile back under the same key that GetObjectData wrote it with.
        /// </summary>
        protected PowerShellException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
                ScriptFile = info.GetString(Key_ScriptFile);
        }

        public string ScriptFile { get; set; }

        /// <summary>
        /// The base fields are written first, then ScriptFile, so the deserialization constructor
        /// can restore it by key.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
                info.AddValue(Key_ScriptFile, ScriptFile);
        }
    }
}
