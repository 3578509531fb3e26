/*
 * Holds one script argument: its bare name, its name with the prefix, an optional value and the
 * host that owns it. Parse hands the text to ArgumentParser.
 */
using System.Diagnostics;

namespace Eldatix.CD.Manager.ModuleScripts
{
    [DebuggerDisplay(@"\{Argument\} {this.GetDebuggerDisplay(),nq}")]
    internal class Argument : IArgument
    {
        public string Name { get; set; }

        public string PrefixedName { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// The owning host's Arguments collection sets this when the argument is added and sets it
        /// back to null when the argument is removed.
        /// </summary>
        public IExecutionHost ExecutionHost { get; set; }

        public static Argument[] Parse(string args)
        {
            return ArgumentParser.Parse(args);
        }
    }
}
