/*
 * Signals a malformed telegram; TelegramBuilder.IsComplete catches it to report the text as
 * incomplete.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System;

    internal class ParserException : Exception
    {
        public ParserException(string message)
            : base(message)
        {
        }
    }
}
