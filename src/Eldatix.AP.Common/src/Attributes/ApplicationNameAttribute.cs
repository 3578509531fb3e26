/*
 * Assembly-level attribute carrying an application name, stored exactly as passed to the
 * constructor; AllowMultiple false permits one per assembly.
 */
namespace Eldatix.AP.Common.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class ApplicationNameAttribute : Attribute
    {
        public ApplicationNameAttribute(string name)
        {
            this.ApplicationName = name;
        }

        public string ApplicationName { get; set; }
    }
}
