/*
 * Exception that wraps failures while reading an element property and carries the element path in
 * its message.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class ElementException : Exception
    {
        #region Instance constructors

        public ElementException(string message) : base(message) { }

        public ElementException(string message, Exception innerException) : base(message, innerException) { }

        #endregion
    }
}
