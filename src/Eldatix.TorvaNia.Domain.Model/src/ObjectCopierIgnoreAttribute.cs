/*
 * Marker attribute with no members, allowed only on properties.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObjectCopierIgnoreAttribute : Attribute
    { }
}
