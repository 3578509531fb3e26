/*
 * Reads an information telegram whose ER parameter tells what the lift is doing or showing. Each
 * property compares ER with one code from 1 to 10, and the C, N and X parameters add the error
 * code, the other access point and the operator advisory. ToString labels the ER code and appends
 * the raw telegram.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System.Text;

    internal class TelegramInfo : TelegramResponseBase
    {
        public TelegramInfo(TelegramResponseParser parser)
            : base(parser)
        {
        }

        /// <summary>
        /// Only ER 3 counts as an error here; the base rule ER != 0 is replaced, since it would
        /// flag every info code from 1 up.
        /// </summary>
        public override bool Error => this.ErrorPromptDisplayed;

        /// <summary>
        /// Codes 2, 3 and 5 to 9 count as prompts; codes 1, 4 and 10 do not.
        /// </summary>
        public bool IsPromptDisplayed => this.StartLiftRunPromptDisplayed 
            || this.ErrorPromptDisplayed 
            || this.OperationBlockedByOtherAccessPointPromptDisplayed 
            || this.CloseDoorPromptDisplayed 
            || this.OpenDoorPromptDisplayed 
            || this.PushShelfInPromptDisplayed 
            || this.PushShelfOutPromptDisplayed;

        /// <summary>
        /// A telegram without ER has ER 0 and matches none of these codes.
        /// </summary>
        public bool LiftRunIsStarted => this.ER == 1;

        public bool StartLiftRunPromptDisplayed => this.ER == 2;

        public bool ErrorPromptDisplayed => this.ER == 3;

        public int? ErrorCode
        {
            get
            {
                if (this.Parameters.TryGetValue("C", out string value))
                {
                    // int.Parse throws FormatException on a non-numeric value instead of returning
                    // null; null comes only when C is absent.
                    return int.Parse(value);
                }

                return null;
            }
        }

        public bool LiftRunForOtherAccessPointDisplayed => this.ER == 4;

        public bool OperationBlockedByOtherAccessPointPromptDisplayed => this.ER == 5;

        /// <summary>
        /// This parameter is only available with "OperationBlockedByOtherAccessPointPromptDisplayed" or "LiftRunForOtherAccessPointDisplayed".
        /// </summary>
        public int? OtherAccessPointNumber
        {
            get
            {
                if (this.Parameters.TryGetValue("N", out string value))
                {
                    return int.Parse(value);
                }

                return null;
            }
        }

        public bool CloseDoorPromptDisplayed => this.ER == 6;

        public bool OpenDoorPromptDisplayed => this.ER == 7;

        public bool PushShelfInPromptDisplayed => this.ER == 8;

        public bool PushShelfOutPromptDisplayed => this.ER == 9;

        public bool OperatorAdvisoryDisplayed => this.ER == 10;

        public OperatorAdvisory? OperatorAdvisory
        {
            get
            {
                if (this.Parameters.TryGetValue("X", out string value))
                {
                    // The number is cast to OperatorAdvisory without a check, so a value with no
                    // named member still comes back as that number.
                    return (OperatorAdvisory?)short.Parse(value);
                }

                return null;
            }
        }

        public override string ToString()
        {
            // Example: ER=3 with C=12 gives 'Info: ER=3 ErrorCode=12 (ErrorPromptDisplayed)', a
            // line break, then the raw telegram. ER 0 or above 10 adds no label and no line break,
            // so the raw text follows on the same line.
            var str = new StringBuilder($"Info: ER={this.ER}");

            if (this.LiftRunIsStarted)
            {
                str.AppendLine(" (LiftRunIsStarted)");
            }
            else if (this.StartLiftRunPromptDisplayed)
            {
                str.AppendLine(" (StartLiftRunPromptDisplayed)");
            }
            else if (this.ErrorPromptDisplayed)
            {
                str.AppendLine($" ErrorCode={this.ErrorCode} (ErrorPromptDisplayed)");
            }
            else if (this.LiftRunForOtherAccessPointDisplayed)
            {
                str.AppendLine($" OtherAccessPointNumber={this.OtherAccessPointNumber} (LiftRunForOtherAccessPointDisplayed)");
            }
            else if (this.OperationBlockedByOtherAccessPointPromptDisplayed)
            {
                str.AppendLine($" OtherAccessPointNumber={this.OtherAccessPointNumber} (OperationBlockedByOtherAccessPointPromptDisplayed)");
            }
            else if (this.CloseDoorPromptDisplayed)
            {
                str.AppendLine(" (CloseDoorPromptDisplayed)");
            }
            else if (this.OpenDoorPromptDisplayed)
            {
                str.AppendLine(" (OpenDoorPromptDisplayed)");
            }
            else if (this.PushShelfInPromptDisplayed)
            {
                str.AppendLine(" (PushShelfInPromptDisplayed)");
            }
            else if (this.PushShelfOutPromptDisplayed)
            {
                str.AppendLine(" (PushShelfOutPromptDisplayed)");
            }
            else if (this.OperatorAdvisoryDisplayed)
            {
                str.AppendLine($" OperatorAdvisory={this.OperatorAdvisory} (OperatorAdvisoryDisplayed)");
            }

            str.Append(base.ToString());

            return str.ToString();
        }
    }
}
