/*
 * Marker attribute with no members that can only be applied to methods.
 */
using System;

namespace Eldatix.AP.Store.Module.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UsedByCDManagerAttribute : Attribute
    {
    }
}
