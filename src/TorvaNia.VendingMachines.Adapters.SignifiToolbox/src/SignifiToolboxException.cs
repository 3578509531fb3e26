/*
 * Base exception for this adapter; it derives from InvalidOperationException, so handlers for that
 * type also catch it and every subclass.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    internal class SignifiToolboxException : InvalidOperationException
    {
        public SignifiToolboxException(string message)
            : base(message)
        {
        }
    }
}
