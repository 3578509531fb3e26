/*
 * Marks a property as a command-line argument that can be renamed, made required, or bound by
 * position.
 */
using System;

namespace Eldatix.CD.ConsoleApplication
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute()
        {
        }

        public ArgumentAttribute(string argumentName)
        {
            this.ArgumentName = argumentName;
        }

        public string ArgumentName { get; }

        public bool Mandatory { get; set; }

        /// <summary>
        /// -1 means named only; zero or above makes the property positional, ordered by this value.
        /// </summary>
        public int Position { get; set; } = -1;
    }
}
