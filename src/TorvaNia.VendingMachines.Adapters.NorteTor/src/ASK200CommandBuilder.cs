using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    /// <summary>
    /// An instance keeps no per-command state, so the same builder can produce any number of
    /// commands for the box set in BoxNumber.
    /// </summary>
    public class ASK200CommandBuilder : IAdapterCommandCompiler
    {
        /// <summary>
        /// Marks an unused numeric slot. The builders render it as "0", so a real value of -1 can
        /// never reach the device; the literal -1 passed by many Command methods is this same
        /// marker.
        /// </summary>
        public const int EMPTY_IVAL = -1;

        /// <summary>
        /// 28 boxes / device id = 11 - 38
        /// </summary>
        public short BoxNumber { get; set; } = 1;

        /// <summary>
        /// Single-target layout: after the command name come five numeric slots N1–N5 and then five
        /// string slots S1–S5, all separated by &lt;RS&gt;. Every built command therefore has ten
        /// fields after the name, even when they are empty.
        /// </summary>
        private const string CommandTemplate = "<SOH>1<STX>#CMD#<RS>#N1#<RS>#N2#<RS>#N3#<RS>#N4#<RS>#N5#<RS>#S1#<RS>#S2#<RS>#S3#<RS>#S4#<RS>#S5#<ETX>";
        /// <summary>
        /// Cart layout: N0 carries the box number, N1–N10 the quantities and S1–S10 the location
        /// names, all numbers first and then all names. Slot k of both lists belongs to the same
        /// cart entry.
        /// </summary>
        private const string CartCommandTemplate = "<SOH>4<STX>#CMD#<RS>#N0#<RS>#N1#<RS>#N2#<RS>#N3#<RS>#N4#<RS>#N5#<RS>#N6#<RS>#N7#<RS>#N8#<RS>#N9#<RS>#N10#<RS>#S1#<RS>#S2#<RS>#S3#<RS>#S4#<RS>#S5#<RS>#S6#<RS>#S7#<RS>#S8#<RS>#S9#<RS>#S10#<ETX>";

        /// <summary>
        /// Limit for any string slot or cart location name; longer text throws rather than being
        /// cut.
        /// </summary>
        private const int MAX_LEN = 50;

        /// <summary>
        /// Status patterns are anchored only at the start, so trailing fields are ignored. This one
        /// needs reply group 3, first field 1000, second 0 or 2, and a closing 2 or 1000 in the
        /// second block, then &lt;RS&gt;1000. For example
        /// "&lt;SOH&gt;3&lt;STX&gt;1000;0;13&lt;RS&gt;17835861;3;2&lt;RS&gt;1000" matches.
        /// </summary>
        private string _statusOkPattern = @"^<SOH>3<STX>1000;(0|2);\d+<RS>\d+;\d+;(2|1000)<RS>1000";
        /// <summary>
        /// Same shape, but the second field may be 10, 8 or 0 and the closing field 8, 10 or 1000;
        /// CheckState_OK consults it only when an open door is allowed.
        /// </summary>
        private string _statusOkDoorOpenPattern = @"^<SOH>3<STX>1000;(10|8|0);\d+<RS>\d+;\d+;(8|10|1000)<RS>1000";
        /// <summary>
        /// Sleep replies carry 5555 in the first field and in the block after the second
        /// &lt;RS&gt;, where OK replies carry 1000.
        /// </summary>
        private string _statusSleepPattern = @"^<SOH>3<STX>5555;(10|8|2|0);\d+<RS>\d+;\d+;(8|1000|5555)<RS>5555";
        /// <summary>
        /// Error replies are recognised by 9999 as the first field, with any reply group; the rest
        /// is only checked for its numeric shape.
        /// </summary>
        private string _statusErrorPattern = @"^<SOH>\d+<STX>9999;\d+;\d+<RS>\d+;\d+;\d+<RS>\d+";

        public const string CODE_SOH = "<SOH>";
        public const string CODE_STX = "<STX>";
        public const string CODE_ETX = "<ETX>";
        public const string CODE_RS = "<RS>";

        #region V1.0.0 commands

        /// <summary>
        /// The shelf range travels in N1 and N2, with BoxNumber in N5.
        /// </summary>
        public string CommandACDFINDPOSITION(int fromShelf, int toShelf)
        {
            return this.BuildCommand(ASKCommands.ACDFINDPOSITION, fromShelf, toShelf, EMPTY_IVAL, EMPTY_IVAL, BoxNumber, null, null, null, null, null);
        }

        public string CommandACDFINDGROUP()
        {
            return this.BuildCommand(ASKCommands.ACDFINDGROUP, EMPTY_IVAL, EMPTY_IVAL, EMPTY_IVAL, EMPTY_IVAL, BoxNumber, null, null, null, null, null);
        }

        /// <summary>
        /// Unlike every other single-template command, N5 here is the unused marker rather than
        /// BoxNumber, so this command always carries 0 in N5.
        /// </summary>
        public string CommandBY(int setOn, string forFeature)
        {
            return this.BuildCommand(ASKCommands.BY, setOn, -1, -1, -1, -1, forFeature, null, null, null, null);
        }

        /// <summary>
        /// Slot order follows the parameter order: the four numbers fill N1–N4 and the four strings
        /// fill S1–S4, leaving S5 empty.
        /// </summary>
        public string CommandDISPENSING(
            int position,
            int pieces,
            int speed,
            int ordinalNo,
            string storecardID,
            string nameOfGoods,
            string personalNameOfOperand,
            string nameOfOperand
            )
        {
            return this.BuildCommand(ASKCommands.DISPENSING, position, pieces, speed, ordinalNo, BoxNumber, storecardID, nameOfGoods, personalNameOfOperand, nameOfOperand, null);
        }

        /// <summary>
        /// The message is forced to exactly five characters. Longer text is cut to its first five
        /// and shorter text is left-padded with '0', so "42" becomes "00042" and "ABCDEFG" becomes
        /// "ABCDE". doorMessage must not be null, since its Length is read first.
        /// </summary>
        public string CommandDOOR(string doorMessage, int paramI1 = 9999)
        {
            doorMessage = doorMessage.Length > 5 ? doorMessage.Substring(0, 5) : doorMessage;
            doorMessage = doorMessage.Length < 5 ? doorMessage.PadLeft(5, '0') : doorMessage;

            return this.BuildCommand(ASKCommands.DOOR, paramI1, -1, -1, -1, BoxNumber, doorMessage, null, null, null, null);
        }

        /// <summary>
        /// Slot order differs from parameter order: quantity goes to N1, issueType to N2 and
        /// ordinalNo to N3, while position travels as text in S1.
        /// </summary>
        public string CommandEISSUE(
            string position,
            int quantity,
            int ordinalNo,
            string nameOfGoods,
            string personName,
            string personSurname,
            int issueType = 3
            )
        {
            return this.BuildCommand(ASKCommands.EISSUE, quantity, issueType, ordinalNo, -1, BoxNumber, position, nameOfGoods, personName, personSurname, null);
        }

        /// <summary>
        /// Leaving length at -1 sends 0 in N2.
        /// </summary>
        public string CommandEJECT(int shelfNo, int length = -1)
        {
            return this.BuildCommand(ASKCommands.EJECT, shelfNo, length, -1, -1, BoxNumber, null, null, null, null, null);
        }

        public string CommandFIND(string positionMark, int lightOnOff)
        {
            return this.BuildCommand(ASKCommands.FIND, lightOnOff, -1, -1, -1, BoxNumber, positionMark, null, null, null, null);
        }

        public string CommandHALO(int returnVal = 2)
        {
            return BuildCommand(ASKCommands.HALO, returnVal, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }

        /// <summary>
        /// outputFlag goes to N1, ordinalNo to N2 and timeOfChanging to N3, with componentName in
        /// S1; Outputs calls this with the ROLO and LIGHT names.
        /// </summary>
        public string CommandOUTPUT(string componentName, int outputFlag, int ordinalNo, int timeOfChanging = 0)
        {
            return this.BuildCommand(ASKCommands.OUTPUT, outputFlag, ordinalNo, timeOfChanging, -1, BoxNumber, componentName, null, null, null, null);
        }

        /// <summary>
        /// Null or blank subtitles become empty S2 and S3 fields.
        /// </summary>
        public string CommandPHOTO(
            string fileName,
            string leftSubtitle,
            string rightSubtitle,
            int cameraNo = 1,
            int createFlags = 0,
            int turnLight = 0
            )
        {
            return this.BuildCommand(ASKCommands.PHOTO, cameraNo, createFlags, turnLight, -1, BoxNumber, fileName, leftSubtitle, rightSubtitle, null, null);
        }

        public string CommandSHOW(int left, int top, int hideFlag)
        {
            return this.BuildCommand(ASKCommands.SHOW, left, top, hideFlag, -1, BoxNumber, null, null, null, null, null);
        }

        public string CommandKILL()
        {
            return this.BuildCommand(ASKCommands.KILL, -1, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }

        public string CommandINIT()
        {
            return this.BuildCommand(ASKCommands.INIT, -1, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }

        public string CommandHOME()
        {
            return this.BuildCommand(ASKCommands.HOME, -1, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }

        public string CommandSTATE()
        {
            return this.BuildCommand(ASKCommands.STATE, -1, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }
        #endregion V1.0.0 commands

        #region V3.1.1 commands

        /// <summary>
        /// Uses its own boxNumber argument, not the BoxNumber property, and checks it against the
        /// range 1–28.
        /// </summary>
        public string CommandSHOPPINGCART(int boxNumber, Dictionary<string, int> locationToQuantity)
        {
            return this.BuildCartCommand(ASKCommands.SHOPPINGCART, boxNumber, locationToQuantity);
        }

        public string CommandSHOPPINGCARTINFO()
        {
            return this.BuildCommand(ASKCommands.SHOPPING_CART_INFO, -1, -1, -1, -1, BoxNumber, null, null, null, null, null);
        }
        #endregion V3.1.1 commands


        #region BUILDING COMMANDS

        /// <summary>
        /// Validates the string lengths, then fills CommandTemplate in place. For example,
        /// CommandEJECT(3) with BoxNumber 1 yields
        /// "&lt;SOH&gt;1&lt;STX&gt;EJECT&lt;RS&gt;3&lt;RS&gt;0&lt;RS&gt;0&lt;RS&gt;0&lt;RS&gt;1&lt;RS&gt;&lt;RS&gt;&lt;RS&gt;&lt;RS&gt;&lt;RS&gt;&lt;ETX&gt;":
        /// the unused numbers become 0 and the null strings become empty.
        /// </summary>
        private string BuildCommand(
            string command,
            int n1,
            int n2,
            int n3,
            int n4,
            int n5,
            string s1,
            string s2,
            string s3,
            string s4,
            string s5
        )
        {
            // Every validation failure throws a plain Exception, so callers cannot tell the cases
            // apart by exception type.
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new Exception("ASK200CommandBuilder: invalid parameter 'command'.");
            }
            // Length is checked before blank text is emptied below, so a string longer than 50
            // characters throws even if it is all spaces.
            if (!String.IsNullOrEmpty(s1) && s1.Length > MAX_LEN)
            {
                throw new Exception("ASK200CommandBuilder: invalid length of S1 parameter.");
            }
            if (!String.IsNullOrEmpty(s2) && s2.Length > MAX_LEN)
            {
                throw new Exception("ASK200CommandBuilder: invalid length of S2 parameter.");
            }
            if (!String.IsNullOrEmpty(s3) && s3.Length > MAX_LEN)
            {
                throw new Exception("ASK200CommandBuilder: invalid length of S3 parameter.");
            }
            if (!String.IsNullOrEmpty(s4) && s4.Length > MAX_LEN)
            {
                throw new Exception("ASK200CommandBuilder: invalid length of S4 parameter.");
            }
            if (!String.IsNullOrEmpty(s5) && s5.Length > MAX_LEN)
            {
                throw new Exception("ASK200CommandBuilder: invalid length of S5 parameter.");
            }

            var sb = new StringBuilder(CommandTemplate);
            // The name is upper-cased, so a lower-case command name yields the same command.
            sb.Replace("#CMD#", command.ToUpper());

            // Only -1 is turned into 0; any other value, including another negative, is written as
            // its decimal text.
            sb.Replace("#N1#", n1 == EMPTY_IVAL ? "0" : n1.ToString());
            sb.Replace("#N2#", n2 == EMPTY_IVAL ? "0" : n2.ToString());
            sb.Replace("#N3#", n3 == EMPTY_IVAL ? "0" : n3.ToString());
            sb.Replace("#N4#", n4 == EMPTY_IVAL ? "0" : n4.ToString());
            sb.Replace("#N5#", n5 == EMPTY_IVAL ? "0" : n5.ToString());

            // Null, empty and whitespace-only strings all become an empty field, but the
            // surrounding <RS> separators stay, so later fields keep their positions.
            sb.Replace("#S1#", string.IsNullOrWhiteSpace(s1) ? string.Empty : s1);
            sb.Replace("#S2#", string.IsNullOrWhiteSpace(s2) ? string.Empty : s2);
            sb.Replace("#S3#", string.IsNullOrWhiteSpace(s3) ? string.Empty : s3);
            sb.Replace("#S4#", string.IsNullOrWhiteSpace(s4) ? string.Empty : s4);
            sb.Replace("#S5#", string.IsNullOrWhiteSpace(s5) ? string.Empty : s5);

            return sb.ToString();
        }

        /// <summary>
        /// For example, box 2 with {"A1": 3, "B7": 1} gives N0=2, N1=3, N2=1, N3–N10=0, S1="A1",
        /// S2="B7" and S3–S10 empty. Entries take slots in the dictionary's enumeration order.
        /// </summary>
        private string BuildCartCommand(string command, int boxNumber, Dictionary<string, int> locationToQuantity)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new Exception("ASK200CommandBuilder: invalid parameter 'command'.");
            }
            // The range 1–28 matches the 28 boxes noted on BoxNumber.
            if (boxNumber < 1 || boxNumber > 28)
            {
                throw new Exception($"{nameof(ASK200CommandBuilder)}: invalid boxNumber parameter. Value = {boxNumber}");
            }
            // One to ten entries fit the ten slot pairs; a null dictionary is rejected here too,
            // before it is enumerated.
            if (locationToQuantity == null || locationToQuantity.Count == 0 || locationToQuantity.Count > 10)
            {
                throw new Exception("ASK200CommandBuilder: invalid count of locations.");
            }

            var sb = new StringBuilder(CartCommandTemplate);
            sb.Replace("#CMD#", command.ToUpper());
            sb.Replace("#N0#", boxNumber == EMPTY_IVAL ? "1" : boxNumber.ToString());

            // All ten slots are always visited, so no placeholder survives even when the
            // dictionary holds fewer entries.
            for (var i = 0; i < 10; i++)
            {
                var no = i + 1;
                var n_tag = $"#N{no}#";
                var s_tag = $"#S{no}#";
                // Past the last entry, ElementAtOrDefault returns a default pair whose Key is
                // null, which sends the slot down the empty branch.
                var item = locationToQuantity.ElementAtOrDefault(i);
                // An entry whose key is "" is treated like a missing entry: it writes 0 and an
                // empty name, and its quantity is dropped.
                if (!string.IsNullOrEmpty(item.Key))
                {
                    if (!String.IsNullOrEmpty(item.Key) && item.Key.Length > MAX_LEN)
                    {
                        throw new Exception($"{nameof(ASK200CommandBuilder)}: invalid length of {no}th location.");
                    }

                    // A quantity of -1 is sent as 0, as in BuildCommand.
                    sb.Replace(n_tag, item.Value == EMPTY_IVAL ? "0" : item.Value.ToString());
                    sb.Replace(s_tag, string.IsNullOrWhiteSpace(item.Key) ? string.Empty : item.Key);
                }
                else
                {
                    // Unused slots are sent as quantity 0 with an empty name.
                    sb.Replace(n_tag, "0");
                    sb.Replace(s_tag, string.Empty);
                }
            }

            return sb.ToString();
        }
        #endregion BUILDING COMMANDS

        #region COMPILE COMMANDS

        /// <summary>
        /// Only the four markers are replaced and all other text passes through unchanged; call
        /// this last, after a command has been fully built.
        /// </summary>
        public string CompileForDevice(string command)
        {
            var sb = new StringBuilder(command);

            sb.Replace(CODE_SOH, '\u0001'.ToString());
            sb.Replace(CODE_STX, '\u0002'.ToString());
            sb.Replace(CODE_ETX, '\u0003'.ToString());
            sb.Replace(CODE_RS, '\u001E'.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Reads the first length bytes, turning the four control bytes back into markers and every
        /// other byte into the char of the same code. Each byte yields exactly one char, with no
        /// multi-byte text decoding, so byte 0x01 followed by ASCII '3' gives "&lt;SOH&gt;3".
        /// </summary>
        public string DecompileFromDevice(byte[] response, int length)
        {
            // A null or empty buffer gives null rather than ""; every response check below returns
            // false for null.
            if (response == null || response.Length == 0)
            {
                return null;
            }
            // length must also not exceed response.Length, since bytes up to index length - 1 are
            // read. A length of 0 with a non-empty buffer returns "".
            if (length < 0 || length > 2048)
            {
                throw new Exception($"{nameof(ASK200CommandBuilder)}: invalid response length '{length}'.");
            }

            var s = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                var b = response[i];
                if (b == 0x01)
                {
                    s.Append(CODE_SOH);
                }
                else if (b == 0x02)
                {
                    s.Append(CODE_STX);
                }
                else if (b == 0x03)
                {
                    s.Append(CODE_ETX);
                }
                else if (b == 0x1E)
                {
                    s.Append(CODE_RS);
                }
                else
                {
                    s.Append((char)b);
                }
            }

            return s.ToString();
        }

        #endregion COMPILE COMMANDS

        #region RESPONSE VALIDATION

        /// <summary>
        /// Returns true if a response indicates success.
        /// </summary>
        internal static bool IsResponseSuccess(string response)
        {
            // Success is decided only by reply group 0 right after <SOH>, and the rest of the
            // reply is ignored. The case-insensitive comparison also accepts lower-case markers.
            if (!string.IsNullOrWhiteSpace(response)
                && response.StartsWith(
                    "<SOH>0<STX>",
                    StringComparison.InvariantCultureIgnoreCase
                    ))
            {
                return true;
            }

            return false;
        }

        public bool IsError_DispensePositionNotExisting(string response)
        {
            // The -10 must be followed directly by <RS> or <ETX>, so a longer code such as -100
            // does not match.
            if (!string.IsNullOrWhiteSpace(response)
                && (response.StartsWith("<SOH>9<STX>-10<RS>",
                        StringComparison.InvariantCultureIgnoreCase)
                    || response.StartsWith("<SOH>9<STX>-10<ETX>",
                        StringComparison.InvariantCultureIgnoreCase)
                )
            )
            {
                return true;
            }

            return false;
        }

        #endregion RESPONSE VALIDATION

        #region STATE STRING

        #region SLEEP

        /// <summary>
        /// Returns true is Sleep state.
        /// </summary>
        public bool CheckState_Sleep(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
            {
                return false;
            }

            // Uses the 5555 layout in _statusSleepPattern; any text after the matched prefix is
            // ignored.
            if (Regex.IsMatch(response, _statusSleepPattern))
            {
                return true;
            }

            return false;
        }

        #endregion SLEEP

        #region INTERRUPTION

        /// <summary>
        /// Returns true is error state.
        /// </summary>
        public bool CheckState_Interruption(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
            {
                return false;
            }

            // Uses the 9999 layout in _statusErrorPattern, whatever the reply group.
            if (Regex.IsMatch(response, _statusErrorPattern))
            {
                return true;
            }

            return false;
        }
        #endregion INTERRUPTION

        #region OK

        /// <summary>
        /// Returns true is OK.
        /// </summary>
        public bool CheckState_OK(string response, bool allowDoorOpened)
        {
            // The checks run in order and the first match returns true: the OK regex, then the
            // door-open regex if allowed, then fixed prefixes for short or partly empty status
            // replies.
            if (string.IsNullOrWhiteSpace(response))
            {
                return false;
            }

            /*
             *Both motors waiting, no dispensing active, fan switched on, emergency key operated
             * <SOH>3<STX>1000;2;0                       <RS>17407678;4;0            <RS>1000                        <RS>1000
             * 
             * dispensing with rolo door operated, emergency key operated
             * <SOH>3<STX>1000;0;13<RS>17407679;4;0        <RS>8;1100                    <RS>1000                        <RS>1000
             * 
             * dispensing with with rolo operated, emergency key operated
             * <SOH>3<STX>1000;10;13<RS>17835861;3;0       <RS>8;1100                    <RS>1000                        <RS>1000
             * 
             * And Door open:
             * <SOH>3
             * <STX>1000;0;13<RS>17835861;3;0        <RS>8;1100                    <RS>1000                        <RS>1000
             */

            if (Regex.IsMatch(response, _statusOkPattern)
                || (allowDoorOpened && Regex.IsMatch(response, _statusOkDoorOpenPattern))
                )
            {
                // A reply with second field 8 or 10 passes here only when allowDoorOpened is true;
                // otherwise it can still pass a later prefix check.
                return true;
            }

            /*
             * Response =  <SOH>3<STX>0<RS>5555              <RS>5555
             */
            if (response.StartsWith("<SOH>3<STX>0<RS>5555", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                // A first block of just 0 followed by <RS>5555 counts as OK even though 5555 marks
                // sleep in _statusSleepPattern. This case does not depend on allowDoorOpened.
                return true;
            }
            /*
             * Response =  <SOH>3 <STX>0<RS>1000               <RS>1000
             */
            if (response.StartsWith("<SOH>3<STX>0<RS>1000", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                // The same short form with 1000 in place of 5555.
                return true;
            }

            /*
             * Door closing and opening state... Rolo door and emergency key...
             * <SOH>3
             * <STX>
             * <RS><RS>1000
             */
            if (response.StartsWith("<SOH>3<STX><RS><RS>1000", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                // Replies with empty first and second blocks are accepted when the next block is
                // 1000, 5555 or starts with 8, in all cases regardless of allowDoorOpened.
                return true;
            }
            /*
             * Zero state
             * ============
             * Response = <SOH>3
             *<STX>
             *<RS>            <RS>5555
             */
            if (response.StartsWith("<SOH>3<STX><RS><RS>5555", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                return true;
            }
            /*
             * 
             * Response = <SOH>3
             *<STX>
             *<RS>            <RS>8;1100                    <RS>1000
             */
            if (response.StartsWith("<SOH>3<STX><RS><RS>8", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                return true;
            }

            /*
             * allow door opened
             *<SOH>
             *3
             *<STX>
             *8
             *;
             *18137609
             *;
             *0
             *<RS>
             *8
             *;
             *1100
             *<RS>
             *1000
             *<RS>
             *1000
             */
            if (allowDoorOpened
                && response.StartsWith("<SOH>3<STX>8", StringComparison.InvariantCultureIgnoreCase)
                && response.ToLower().Contains("<RS>1000".ToLower())
            )
            {
                // Only with allowDoorOpened: a first block starting with 8 is OK if <RS>1000
                // occurs anywhere later. Both sides are lower-cased, so this search ignores case
                // like the StartsWith checks.
                return true;
            }

            /*
             * allow door opened. infinite photo. position empty.
             *<SOH>
             *3
             *<STX>
             *8
             *;
             *18137609
             *;
             *0
             *<RS>
             *8
             *;
             *1100
             *<RS>
             *5555
             *<RS>
             *5555
             */
            if (allowDoorOpened
                && response.StartsWith("<SOH>3<STX>8", StringComparison.InvariantCultureIgnoreCase)
                && response.ToLower().Contains("<RS>5555".ToLower())
            )
            {
                // The same door-open case, with 5555 appearing later instead of 1000.
                return true;
            }

            // Replies matching the sleep or error pattern never reach a true branch here, since
            // their first field is 5555 or 9999.
            return false;
        }
        #endregion OK

        #endregion STATE STRING
    }
}
