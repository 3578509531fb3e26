/*
 * Local marker attributes with no data, usable on any target; the module entry point base class
 * carries both.
 */
namespace JetBrains.Annotations
{
    using System;

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class UsedImplicitlyAttribute : Attribute
    {
        public UsedImplicitlyAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class MeansImplicitUseAttribute : Attribute
    {
        public MeansImplicitUseAttribute()
        {
        }
    }
}
