namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System;
    using System.Linq;

    /// <summary>
    /// Status telegram, the lift's immediate answer to a request: "*G2301:0071$V XS$seq$flags$".
    /// The flags are comma separated: LSW_OK (request accepted), LSW_INIT (lift is initializing),
    /// LSW_BUSY (a macro is still being processed), LSW_ERR (request refused).
    /// </summary>
    internal class TelegramStatus : Telegram
    {
        public TelegramStatus(TelegramResponseParser parser)
            : base(parser)
        {
            parser.Parameters.TryGetValue("Status", out string flags);
            this.Flags = (flags ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
        }

        public string[] Flags { get; }

        public bool Initializing => this.Flags.Contains("LSW_INIT");

        public bool MacroIsStillBeingProcessed => this.Flags.Contains("LSW_BUSY");

        public override bool Error => this.Flags.Contains("LSW_ERR") || this.Initializing;

        public override string ToString()
        {
            return $"Status: {string.Join(",", this.Flags)} {base.ToString()}";
        }
    }
}
