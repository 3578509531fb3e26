// Stand-in for WiX DTF (Microsoft.Deployment.WindowsInstaller), not the real library.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Marks a static method as a custom action entry point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        public CustomActionAttribute()
        {
        }
    }
}
