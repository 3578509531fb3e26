/*
 * Marker attribute whose uses are kept in metadata only when DEBUG is defined where applied.
 */
namespace Eldatix.AP.Common.Attributes
{
    using global::System;
    using global::System.Diagnostics;

    [Conditional("DEBUG")]
    public class CodeCommentsReviewedAttribute : Attribute
    {
    }
}
