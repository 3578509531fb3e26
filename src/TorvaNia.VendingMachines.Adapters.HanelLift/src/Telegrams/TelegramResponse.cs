/*
 * Reads the answer telegram to a request macro: ER 0 means the macro succeeded, 99 that it was
 * interrupted, and any nonzero code counts as an error.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System.Text;

    internal class TelegramResponse : TelegramResponseBase
    {
        public TelegramResponse(TelegramResponseParser parser)
            : base(parser)
        {
        }

        public override bool Error => this.ER != 0;

        public bool MacroExecutionSuccessful => this.ER == 0;

        public bool MacroExecutionInterrupted => this.ER == 99;

        public override string ToString()
        {
            // Codes other than 0 and 99 get no label and no line break before the raw telegram.
            var str = new StringBuilder($"Response: {this.ER}");

            if (this.MacroExecutionSuccessful)
            {
                str.AppendLine(" (MacroExecutionSuccessful)");
            }
            else if (this.MacroExecutionInterrupted)
            {
                str.AppendLine(" (MacroExecutionInterrupted)");
            }

            str.Append(base.ToString());

            return str.ToString();
        }
    }
}
