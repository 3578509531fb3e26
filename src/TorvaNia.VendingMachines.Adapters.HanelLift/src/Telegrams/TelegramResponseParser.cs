/*
 * Splits a raw lift telegram on '$' into address, type, sequence number, parameters and optional
 * appendixes, filling the properties the Telegram classes read. All parsing runs in the
 * constructor, so a built parser is complete. Malformed structure throws ParserException, while
 * bad numbers or a duplicate parameter key throw the library's own exceptions.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System;
    using System.Collections.Generic;

    internal class TelegramResponseParser
    {
        /// <summary>
        /// Replies start with this fixed text before the lift and access point digits, whereas
        /// requests put those digits right after '*G'.
        /// </summary>
        protected const string TelegramHeader = "*G2301:";

        public string RawResponse { get; private set; }

        public short AccessPoint { get; private set; }

        public string LiftNo { get; private set; }

        public TelegramType Type { get; private set; }

        public string SequenceNumber { get; private set; }

        public short L { get; private set; }

        public short E { get; private set; }

        public Dictionary<string, string> Parameters { get; private set; } = new Dictionary<string, string>();

        public List<string> Appendixes { get; private set; } = new List<string>();

        public TelegramResponseParser(string rawResponse)
        {
            this.RawResponse = rawResponse;
            this.Parse();
        }

        protected void Parse()
        {
            // Trailing whitespace such as the closing CR LF is trimmed before the '$' check.
            // Example: '*G2301:0011$V XA$000$ER=0&L=1&E=1$\r\n' loses its last '$' and splits into
            // four parts.
            string current = this.RawResponse.TrimEnd();

            // Response telegram format:
            // "*G2301:1101$type$sequencenumber$ER=x&L=x&E=x$Appendixnr$Appendixnr$"
            if (!current.EndsWith("$"))
            {
                throw new ParserException("Invalid telegram response header");
            }

            // Empty parts are kept, so '$$' gives an empty appendix.
            var parts = current.Remove(current.Length - 1).Split(new[] { '$' });

            // The first 4 parts are required: Address, Type, SequenceNumber, Parameters
            if (parts.Length < 4)
            {
                throw new ParserException("Invalid telegram response header");
            }

            this.ParseAddress(parts[0]);
            // Type must be parsed before parameters, because ParseParameters treats a Status
            // telegram differently.
            this.ParseType(parts[1]);
            this.ParseSequenceNumber(parts[2]);
            this.ParseParameters(parts[3]);

            // The remaining parts are sometimes appendixes
            if (parts.Length > 4)
            {
                // Skip parts[0]: Address, parts[1]: Type, parts[2]: SequenceNumber and parts[3]: Parameters
                // start from parts[4];
                for (int i = 4; i < parts.Length; i++)
                {
                    // Appendixes are numbered from 1; the base implementation ignores the number
                    // and only stores the text.
                    this.ParseAppendix(i - 3, parts[i]);
                }
            }
        }

        protected virtual void ParseAddress(string addressPart)
        {
            if (!addressPart.StartsWith(TelegramHeader))
            {
                throw new ParserException("Invalid telegram response header");
            }

            var address = addressPart.Substring(TelegramHeader.Length);
            // Example: address '0011' gives LiftNo '1', with the leading zeros dropped by the
            // round trip through short, and AccessPoint 1 from all the remaining digits.
            this.LiftNo = short.Parse(address.Substring(0, 3)).ToString();
            this.AccessPoint = short.Parse(address.Substring(3));
        }

        protected virtual void ParseType(string typePart)
        {
            // Unmatched text leaves Type at its default value without an error.
            switch (typePart)
            {
                case "V XI":
                    this.Type = TelegramType.Information;
                    break;
                case "V XS":
                    this.Type = TelegramType.Status;
                    break;
                case "V XA":
                    this.Type = TelegramType.Response;
                    break;
                case "U XR":
                    this.Type = TelegramType.Request;
                    break;
            }
        }

        protected void ParseSequenceNumber(string sequenceNumberPart)
        {
            this.SequenceNumber = sequenceNumberPart;
        }

        protected virtual void ParseParameters(string parametersPart)
        {
            if (this.Type == TelegramType.Status)
            {
                // A status telegram's whole parameter segment is kept under one 'Status' key, and
                // L and E stay unset.
                this.Parameters.Add("Status", parametersPart);
                return;
            }
            
            foreach (var param in parametersPart.Split(new[] { '&' }))
            {
                // Limiting the split to two keeps any further '=' inside the value. An empty
                // segment or a parameter without '=' is rejected, and a repeated key makes
                // Dictionary.Add throw ArgumentException.
                var keyValue = param.Split(new[] { '=' }, 2);
                if (keyValue.Length != 2)
                {
                    throw new ParserException($"Invalid telegram response parameter: {param}");
                }

                this.Parameters.Add(keyValue[0], keyValue[1]);
            }

            // overwrite L and E values, if specified
            if (this.Parameters.TryGetValue("L", out string liftNo))
            {
                this.L = short.Parse(liftNo);
            }

            if (this.Parameters.TryGetValue("E", out string accessPointNo))
            {
                this.E = short.Parse(accessPointNo);
            }
        }

        public virtual void ParseAppendix(int appendixIndex, string appendixPart)
        {
            this.Appendixes.Add(appendixPart);
        }
    }
}
