/*
 * Turns one status reply from the machine into typed fields: two raw text fields, a state, a
 * dispensing step and count, six nullable flags, three positions and three speeds.
 * ParseFromResponse first checks the prefix and length, then Parse resets everything through
 * ClearState and walks the reply field by field. Each value runs up to the next '<', and the
 * cursor then moves past the next "<RS>". An empty field starts with '<' and keeps the cleared
 * default. The comparer at the end treats two records as equal when State, D1 and D2 match, so
 * changes in the other fields count as no change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class ASK200StatusRec
    {
        /// <summary>
        /// -1 marks "not reported"; ClearState puts these defaults back before every parse.
        /// </summary>
        public int State { get; private set; } = -1;
        public int DispensingStep { get; private set; } = -1;
        public long DispensingCount { get; private set; }

        /// <summary>
        /// A null flag means the field was empty in the last parsed reply.
        /// </summary>
        public bool? Barier { get; private set; }
        public bool? DispensingBarier { get; private set; }
        public bool? DoorOpened { get; private set; }
        public bool? LightOn { get; private set; }
        public bool? RoloOn { get; private set; }
        public bool? Open { get; private set; }

        public string D1 { get; private set; }
        public string D2 { get; private set; }

        /// <summary>
        /// Holds up to three values in reply order; an empty field adds nothing, so later values
        /// move to lower indices.
        /// </summary>
        public List<decimal> Positions { get; private set; }
        public List<decimal> Speed { get; private set; }

        /// <summary>
        /// Captured from the current culture when the instance is created. TreetDecimal rewrites '.' or
        /// ',' in the reply to this separator before decimal.Parse.
        /// </summary>
        private string _decimalSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        public ASK200StatusRec()
        {
            Positions = new List<decimal>();
            Speed = new List<decimal>();
        }

        /// <summary>
        /// An unknown door state (null) counts as closed.
        /// </summary>
        public bool IsDoorOpened => DoorOpened ?? false;

        /// <summary>
        /// Throws for blank text, a reply not starting with "&lt;SOH&gt;3&lt;STX&gt;" (case
        /// ignored) or a reply shorter than 78 characters; IsStateValid makes the same test without
        /// throwing.
        /// </summary>
        public void ParseFromResponse(string stateResponse)
        {
            if (string.IsNullOrWhiteSpace(stateResponse))
                throw new Exception("NorteTorAdapter: state parse error - state not set.");

            if (!stateResponse.StartsWith("<SOH>3<STX>", StringComparison.InvariantCultureIgnoreCase) || stateResponse.Length < 78)
                throw new Exception($"NorteTorAdapter: Incorrect status response: {stateResponse}.");

            Parse(stateResponse);
        }

        public static bool IsStateValid(string stateResponse)
        {
            if (string.IsNullOrWhiteSpace(stateResponse) || !stateResponse.StartsWith("<SOH>3<STX>", StringComparison.InvariantCultureIgnoreCase) || stateResponse.Length < 78)
                return false;

            return true;
        }

        /// <summary>
        /// D1 and D2 appear under the labels State2 and State3; speeds are not included.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(string.Format("State:{0}; State2: {1}; State3: {2}; DispStep:{3}; DispCount:{4}; DoorOpen:{5}; Rolo:{6}; Light:{7}; Barier:{8}; DispBarier:{9};", State, D1, D2, DispensingStep, DispensingCount, DoorOpened, RoloOn, LightOn, Barier, DispensingBarier));

            sb.Append(" Position:");
            foreach (var position in Positions)
            {
                sb.AppendFormat("{0},", position);
            }
            // Drops the trailing comma after the last position; when Positions is empty it drops
            // the colon of " Position:" instead.
            sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        private void Parse(string stateResponse)
        {
            // Clearing first keeps values from an earlier parse on this instance from surviving
            // into fields that this reply leaves empty.
            ClearState();

            string posFormated = string.Empty;
            // The cursor starts just after the first "<STX>".
            var rxStr = stateResponse.Substring(stateResponse.IndexOf("<STX>") + "<STX>".Length);

            // For a reply continuing "A1<RS>..." D1 becomes "A1"; if the reply continues "<RS>..."
            // D1 stays null.
            if (rxStr[0] != '<')
                D1 = rxStr.Substring(0, rxStr.IndexOf('<'));
            // The cursor moves past the separator whether or not a value was read, so field
            // positions stay aligned.
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                D2 = rxStr.Substring(0, rxStr.IndexOf('<'));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // int.Parse uses the current culture and throws FormatException on non-numeric text.
            if (rxStr[0] != '<')
                State = int.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                DispensingStep = int.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // Parsed as int and then widened to long, so values outside the int range throw.
            if (rxStr[0] != '<')
                DispensingCount = int.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // bool.Parse accepts only "True" or "False", in any case and with surrounding
            // whitespace; text such as "1" throws FormatException.
            if (rxStr[0] != '<')
                DoorOpened = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                RoloOn = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                Barier = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                DispensingBarier = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                LightOn = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
                Open = bool.Parse(rxStr.Substring(0, rxStr.IndexOf('<')));
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // Each decimal passes through TreetDecimal so that decimal.Parse, which uses the
            // current culture, reads either separator.
            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Positions.Add(decimal.Parse(posFormated));
            }
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Positions.Add(decimal.Parse(posFormated));
            }
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Positions.Add(decimal.Parse(posFormated));
            }
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // The last three fields fill Speed in the same way as the positions.
            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Speed.Add(decimal.Parse(posFormated));
            }
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Speed.Add(decimal.Parse(posFormated));
            }
            rxStr = rxStr.Substring(rxStr.IndexOf("<RS>") + "<RS>".Length);

            // The final field also needs a '<' after it; without one, IndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            if (rxStr[0] != '<')
            {
                posFormated = TreetDecimal(rxStr.Substring(0, rxStr.IndexOf('<')));
                Speed.Add(decimal.Parse(posFormated));
            }
        }

        /// <summary>
        /// With a culture separator of ",", "12.5" becomes "12,5"; with ".", "12,5" becomes "12.5".
        /// With any other separator the text is returned unchanged.
        /// </summary>
        private string TreetDecimal(string decimalText)
        {
            if (_decimalSep == "," && decimalText.IndexOf(".") > -1)
                return decimalText.Replace(".", _decimalSep);

            if (_decimalSep == "." && decimalText.IndexOf(",") > -1)
                return decimalText.Replace(",", _decimalSep);

            return decimalText;
        }

        /// <summary>
        /// The lists are cleared in place, so any reference to Positions or Speed taken earlier
        /// sees the new values.
        /// </summary>
        private void ClearState()
        {
            Positions.Clear();
            Speed.Clear();

            State = -1;
            DispensingStep = -1;
            DispensingCount = 0;
            Barier = null;
            DispensingBarier = null;
            DoorOpened = null;
            LightOn = null;
            RoloOn = null;
            Open = null;

            D1 = null;
            D2 = null;
        }
    }

    /// <summary>
    /// Two nulls are equal and a null against a record is not; otherwise only State, D1 and D2 are
    /// compared.
    /// </summary>
    class ASK200StatusRecEqualityComparer : EqualityComparer<ASK200StatusRec>
    {
        public override bool Equals(ASK200StatusRec x, ASK200StatusRec y)
        {
            if (x == null || y == null) { return x == y; }

            return x.State == y.State &&
                   x.D1 == y.D1 &&
                   x.D2 == y.D2;
        }

        public override int GetHashCode(ASK200StatusRec obj)
        {
            // Hashes the same three fields that Equals compares, so equal records get equal
            // hashes; a null string contributes 0.
            return obj.State.GetHashCode() ^
                   EqualityComparer<string>.Default.GetHashCode(obj.D1) ^
                   EqualityComparer<string>.Default.GetHashCode(obj.D2);
        }

        /// <summary>
        /// Shared stateless instance used by ASK200StatusRecHelper to detect state changes.
        /// </summary>
        public static readonly IEqualityComparer<ASK200StatusRec> Instance = new ASK200StatusRecEqualityComparer();
    }
}
