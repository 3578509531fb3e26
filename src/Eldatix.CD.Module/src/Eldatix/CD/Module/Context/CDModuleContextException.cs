/*
 * Exception thrown when a required service or required setting cannot be supplied.
 */
using System;

namespace Eldatix.CD.Module.Context
{
    public sealed class CDModuleContextException : Exception
    {
        public CDModuleContextException(String message) : base(message)
        {}
    }
}
