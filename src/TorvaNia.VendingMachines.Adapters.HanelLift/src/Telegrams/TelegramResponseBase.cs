/*
 * Common part of parsed telegrams that carry ER, L and E parameters. It keeps the parsed
 * parameters, reads ER as a short, and throws InvalidOperationException when L or E disagrees with
 * the address header.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System;
    using System.Collections.Generic;

    internal abstract class TelegramResponseBase : Telegram
    {
        private readonly short _L;

        private readonly short _E;

        public TelegramResponseBase(TelegramResponseParser parser)
            : base(parser)
        {
            this.Parameters = parser.Parameters;

            if (parser.Parameters.TryGetValue("ER", out string value))
            {
                // A missing ER leaves 0, which TelegramResponse reads as success; a non-numeric ER
                // throws FormatException.
                this.ER = short.Parse(value);
            }

            this._L = parser.L;
            this._E = parser.E;

            this.Validate(parser);
        }

        private void Validate(TelegramResponseParser parser)
        {
            // The parser leaves L and E at 0 when they are absent, so such telegrams pass only for
            // lift 0 and access point 0.
            if (this._L != short.Parse(parser.LiftNo))
            {
                throw new InvalidOperationException("Invalid telegram response (Lift number != L)");
            }

            if (this._E != parser.AccessPoint)
            {
                throw new InvalidOperationException("Invalid telegram response (Access point number != E)");
            }
        }

        public short ER { get; }

        public Dictionary<string, string> Parameters { get; }

        public override bool Error => this.ER != 0;
    }
}
