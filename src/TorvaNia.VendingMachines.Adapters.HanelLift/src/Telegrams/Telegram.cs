/*
 * Base for parsed lift telegrams. Parse runs TelegramResponseParser over the raw text and picks
 * the subclass by telegram type, and the constructor copies the address and sequence number that
 * every kind shares. ToString returns the raw text unchanged.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System;

    internal abstract class Telegram : ITelegramInfo
    {
        private readonly string _telegramMessage;

        public static Telegram Parse(string telegramMessage)
        {
            var parser = new TelegramResponseParser(telegramMessage);

            Telegram telegram;
            switch (parser.Type)
            {
                case TelegramType.Status:
                    telegram = new TelegramStatus(parser);
                    break;
                case TelegramType.Information:
                    telegram = new TelegramInfo(parser);
                    break;
                case TelegramType.Response:
                    telegram = new TelegramResponse(parser);
                    break;
                default:
                    // Request and any other TelegramType end here with InvalidOperationException,
                    // not ParserException.
                    throw new InvalidOperationException("Invalid telegram type");
            }

            return telegram;
        }

        public Telegram(TelegramResponseParser parser)
        {
            this._telegramMessage = parser.RawResponse;
            this.LiftNo = parser.LiftNo;
            this.AccessPoint = parser.AccessPoint;
            // RequestId keeps the sequence segment as text, leading zeros included.
            this.RequestId = parser.SequenceNumber;
        }

        public string LiftNo { get; }

        public short AccessPoint { get; }

        public string RequestId { get; }

        public virtual bool Error => false;

        public override string ToString()
        {
            return this._telegramMessage;
        }
    }
}
