/*
 * Assembles request telegrams as text through chained Append calls on one StringBuilder. As an
 * IResponseChecker it also tells TCPAgent.GetResponse when the text read so far parses as a whole
 * telegram. A telegram begins with AppendAddress and ends with End and then Build, which returns
 * the text and clears the builder for the next one.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System.Text;

    internal class TelegramBuilder : IResponseChecker
    {
        private StringBuilder _builder = new StringBuilder();

        /// <summary>
        /// One counter serves every telegram built here. It starts at 999, so the first
        /// AppendSequenceNumber writes '000', and later calls count up and wrap from 999 back to
        /// 000.
        /// </summary>
        public RequestIdGenerator RequestIdGenerator { get; } = new RequestIdGenerator();

        public bool IsComplete(string response)
        {
            try
            {
                // Only ParserException is caught here. InvalidOperationException from
                // Telegram.Parse, or a failed number parse, reaches the caller.
                return Telegram.Parse(response) != null;
            }
            catch (ParserException)
            {
                return false;
            }
        }

        public TelegramBuilder AppendAddress(string liftNo, short accessPointNo)
        {
            // Example: lift '1' and access point 2 give '*G0012:2301'; the lift number is
            // zero-padded and cut to three characters.
            this._builder.Append($"*G{liftNo.PadLeft(3, '0').Substring(0, 3)}{accessPointNo}:2301");
            return this;
        }

        public TelegramBuilder AppendType(TelegramType type)
        {
            switch (type)
            {
                case TelegramType.Request:
                    this._builder.Append("$U XR");
                    break;
                case TelegramType.Status:
                    this._builder.Append("$V XS");
                    break;
                case TelegramType.Information:
                    this._builder.Append("$V XI");
                    break;
                case TelegramType.Response:
                    this._builder.Append("$V XA");
                    break;
            }

            return this;
        }

        public TelegramBuilder AppendSequenceNumber()
        {
            this._builder.AppendFormat("${0}", this.RequestIdGenerator.GetNext());
            return this;
        }

        public TelegramBuilder AppendMacro(string macro)
        {
            this._builder.AppendFormat("$macro={0}", macro);
            return this;
        }

        public TelegramBuilder AppendParameter(int number, string value)
        {
            // In case if request contains $ sign TCPAgent is throwing error
            value = value.Replace('$', ' ');
            this._builder.AppendFormat("$PM{0}={1}", number, value);
            return this;
        }

        public TelegramBuilder AppendParameter(int number, int value)
        {
            this._builder.AppendFormat("$PM{0}={1}", number, value);
            return this;
        }

        public TelegramBuilder End()
        {
            this._builder.Append("$\r\n");
            return this;
        }

        public string Build()
        {
            string result = this._builder.ToString();
            this._builder.Clear();
            return result;
        }
    }
}
