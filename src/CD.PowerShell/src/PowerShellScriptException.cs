/*
 * An exception for errors raised inside a script that adds the script call stack to the inherited
 * ScriptFile. Both values survive serialization: the base class stores ScriptFile and this class
 * stores ScriptCallStack under its own key.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.PowerShell
{
    [Serializable]
    public class PowerShellScriptException: PowerShellException
    {
        private const string Key_ScriptCallStack = "ScriptCallStack";

        public PowerShellScriptException()
            : base()
        {
        }

        public PowerShellScriptException(string message)
            : base(message)
        {
        }

        public PowerShellScriptException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected PowerShellScriptException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
                ScriptCallStack = info.GetString(Key_ScriptCallStack);
        }

        /// <summary>
        /// Only code in this assembly can set the call stack; other code can only read it.
        /// </summary>
        public string ScriptCallStack { get; internal set; }

        /// <summary>
        /// The base call writes ScriptFile, so this method only needs to add the call stack.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
                info.AddValue(Key_ScriptCallStack, ScriptCallStack);
        }
    }
}
