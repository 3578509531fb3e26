/*
 * Assembly-level attribute carrying a module name, stored as given by the constructor; one per
 * assembly.
 */
namespace Eldatix.AP.Common.Attributes
{
    using global::System;

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class ModuleNameAttribute : Attribute
    {
        public ModuleNameAttribute(string name)
        {
            this.ModuleName = name;
        }

        public string ModuleName { get; set; }
    }
}
