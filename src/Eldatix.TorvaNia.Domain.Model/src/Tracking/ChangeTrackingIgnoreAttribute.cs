/*
 * Member-less marker attribute that may be placed only on properties.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model.Tracking
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ChangeTrackingIgnoreAttribute : Attribute
    { }
}
