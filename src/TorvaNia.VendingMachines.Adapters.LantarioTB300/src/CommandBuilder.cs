/*
 * Builds the command messages sent to the machine and reads its replies. Each public CommandX
 * method packs its arguments as name/value pairs and passes them to BuildCommand. BuildCommand
 * stamps a process-wide sequential id and the machine serial on the message, formats each value as
 * text and returns the message root. SerialNumber must be set before building, since it is copied
 * into every message made through BuildCommand. IsResponseSuccess and IsError inspect an "answer"
 * reply: the first checks for an answer code of zero, the second looks for a given error bit
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    class CommandBuilder
    {
        /// <summary>
        /// The counter is shared by all instances and incremented atomically, so ids stay unique
        /// across threads in the process. The first command gets 1, and past int.MaxValue the value
        /// wraps to int.MinValue.
        /// </summary>
        private static int CommandId;

        /// <summary>
        /// Copied into every message built by BuildCommand, either as a Toolboxes entry or into
        /// SerialNo, depending on the overload used.
        /// </summary>
        public long SerialNumber { get; set; }

        static CommandBuilder()
        { }

        /// <summary>
        /// ACDFINDPOSITION, ACDFINDGROUP, ISSUE, FIND, PHOTO, SHOW and HOME pass false, so the
        /// serial goes into SerialNo instead of a Toolboxes entry.
        /// </summary>
        public TbDataRoot CommandACDFINDPOSITION(int shelf)
        {
            return BuildCommand(Commands.ACDFINDPOSITION, false,
                ("shelf", shelf));
        }

        public TbDataRoot CommandACDFINDGROUP()
        {
            return BuildCommand(Commands.ACDFINDGROUP, false);
        }

        /// <summary>
        /// Uses the short overload, which adds the serial as a Toolboxes entry.
        /// </summary>
        public TbDataRoot CommandBY(int setOn, string forFeature)
        {
            return BuildCommand(Commands.BY,
                ("setOn", setOn),
                ("forFeature", forFeature));
        }
        
        public TbDataRoot CommandDISPENSING(int position, int pieces, int speed, int ordinalNo, string storecardID, string nameOfGoods, string personalNameOfOperand, string nameOfOperand)
        {
            return BuildCommand(Commands.DISPENSING,
                ("position", position),
                ("pieces", pieces),
                ("speed", speed),
                ("ordinalNo", ordinalNo),
                ("storecardID", storecardID),
                ("nameOfGoods", nameOfGoods),
                ("personalNameOfOperand", personalNameOfOperand),
                ("nameOfOperand", nameOfOperand));
        }

        /// <summary>
        /// The arguments are renamed on the message. storecard_id is always sent with a null value,
        /// user_nr joins first name and surname with a space, and speed and maxRangeZ are fixed.
        /// </summary>
        public TbDataRoot CommandISSUE(string position, int quantity, long ordinalNo, string nameOfGoods, string personName, string personSurname, int issueType = 3)
        {
            return BuildCommand(Commands.ISSUE, false,
                ("position", position),
                ("requested", quantity),
                ("dispense_id", ordinalNo),
                ("product", nameOfGoods),
                ("storecard_id", null),
                ("user_nr", personName + " " + personSurname),
                ("type", issueType),
                ("speed", 2),
                ("maxRangeZ", 310));
        }

        public TbDataRoot CommandEJECT(int shelfNo, int length)
        {
            return BuildCommand(Commands.EJECT,
                ("shelfNo", shelfNo),
                ("length", length));
        }

        /// <summary>
        /// lightOnOff is sent under the name "show".
        /// </summary>
        public TbDataRoot CommandFIND(string positionMark, int lightOnOff)
        {
            return BuildCommand(Commands.FIND, false,
                ("position", positionMark),
                ("show", lightOnOff));
        }

        public TbDataRoot CommandHALO(int returnVal = 2)
        {
            return BuildCommand(Commands.HALO,
                ("returnVal", returnVal));
        }
        
        /// <summary>
        /// Watch the parameter order: type becomes "id" and outputFlag becomes "activate", so (1,
        /// 3, 7) sends id=3, activate=1, timeout=7.
        /// </summary>
        public TbDataRoot CommandOUTPUT(int outputFlag, int type, int timeout = 0)
        {
            return BuildCommand(Commands.OUTPUT,
                ("id", type),
                ("activate", outputFlag),
                ("timeout", timeout));
        }

        /// <summary>
        /// "exiff" is always sent with a null value.
        /// </summary>
        public TbDataRoot CommandPHOTO(string fileName, string leftSubtitle, string rightSubtitle, int cameraNo = 1, int createFlags = 0)
        {
            return BuildCommand(Commands.PHOTO, false,
                ("id", cameraNo),
                ("file", fileName),
                ("leftSubtitles", leftSubtitle),
                ("rightSubtitles", rightSubtitle),
                ("fileBehavior", createFlags),
                ("exiff", null));
        }

        /// <summary>
        /// left and top are sent only when supplied, so SHOW(1) carries one parameter and SHOW(1,
        /// 10, 20) carries three.
        /// </summary>
        public TbDataRoot CommandSHOW(int visible, int? left = null, int? top = null)
        {
            var list = new List<(string name, object value)>
            {
                ("visible", visible),
            };
            if (left.HasValue)
            {
                list.Add(("left", left.Value));
            }
            if (top.HasValue)
            {
                list.Add(("top", top.Value));
            }
            return BuildCommand(Commands.SHOW, false, list.ToArray());
        }

        public TbDataRoot CommandLAYOUT(int level = 0)
        {
            return BuildCommand(Commands.LAYOUT,
                ("level", level));
        }

        public TbDataRoot CommandKILL()
        {
            return BuildCommand(Commands.KILL);
        }

        public TbDataRoot CommandINIT()
        {
            return BuildCommand(Commands.INIT);
        }

        public TbDataRoot CommandHOME()
        {
            return BuildCommand(Commands.HOME, false);
        }

        /// <summary>
        /// Unlike the others, this skips BuildCommand, so it takes no id from the counter and
        /// carries no serial set here.
        /// </summary>
        public TbDataRoot CommandSTATE()
        {
            return TbDataRoot.State();
        }

        public TbDataRoot CommandSHOPPINGCARTINFO()
        {
            return BuildCommand(Commands.SHOPPING_CART_INFO);
        }

        /// <summary>
        /// Defaults to the Toolboxes form of the serial.
        /// </summary>
        private TbDataRoot BuildCommand(string command, params (string name, object value)[] parameters)
        {
            return BuildCommand(command, true, parameters);
        }

        /// <summary>
        /// Creates a command element, assigns the next id and the serial, then appends one Param
        /// per pair in the given order and returns the element's Root.
        /// </summary>
        private TbDataRoot BuildCommand(string command, bool toolboxesElement, params (string name, object value)[] parameters)
        {
            var cmdContent = TbDataRoot.Command("command");
            cmdContent.Command = command;
            cmdContent.Id = Interlocked.Increment(ref CommandId);
            if (toolboxesElement)
            {
                cmdContent.Toolboxes.Add(new Serial_No() { Value = SerialNumber });
            }
            else
            {
                cmdContent.SerialNo.Value = SerialNumber;
            }

            foreach (var param in parameters)
            {
                var pname = param.name;
                var pvalue = param.value;

                // IConvertible covers the ints, longs and strings passed above. They are formatted
                // with ElementBase.Culture, so numbers don't depend on the current thread culture.
                // Null fails this type test and becomes a null Value.
                if (pvalue is IConvertible convertibleValue)
                {
                    cmdContent.Params.Add(new Param() { Name = pname, Value = convertibleValue.ToString(ElementBase.Culture) });
                }
                else
                {
                    cmdContent.Params.Add(new Param() { Name = pname, Value = pvalue?.ToString() });
                }
            }

            return cmdContent.Root;
        }

        /// <summary>
        /// True only for an "answer" reply whose Answer is present and equal to 0. A null response,
        /// another type, or missing answer content all give false.
        /// </summary>
        internal static bool IsResponseSuccess(TbDataRoot response)
        {
            if (response != null
                && string.Equals(response.Type.Value, "answer", StringComparison.Ordinal))
            {
                var answer = response.Get<AnswerResponseContent>()?.Answer;
                if (answer.HasValue && answer.Value == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsError_DispensePositionNotExisting(TbDataRoot response)
        {
            return IsError(response, 0x0010);
        }

        public bool IsError_FindPositionNotExisting(TbDataRoot response)
        {
            return IsError(response, 0x000a);
        }

        /// <summary>
        /// True when the reply is an answer with a non-zero code and at least one error whose Id
        /// contains every bit of errorId. For errorId 0x0010, an error Id of 0x0030 matches, since
        /// 0x0030 &amp; 0x0010 equals 0x0010, but 0x0020 does not.
        /// </summary>
        public bool IsError(TbDataRoot response, int errorId)
        {
            if (response != null
                && string.Equals(response.Type.Value, "answer", StringComparison.Ordinal))
            {
                var answer = response.Get<AnswerResponseContent>();
                if (answer != null && answer.Answer != 0
                    && answer.Errors.Any(x => (x.Id & errorId) == errorId))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
