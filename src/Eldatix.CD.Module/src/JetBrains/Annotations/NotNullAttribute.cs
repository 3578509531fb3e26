/*
 * Empty marker attribute put on parameters that the code checks against null; it adds no
 * behaviour.
 */
using System;

namespace JetBrains.Annotations
{
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
