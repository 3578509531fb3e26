namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    using System.Collections.Generic;

    /// <summary>
    /// Status of the lift read by the read_status macro. The response carries S (shelf in the access
    /// point, 0 for none) and T (shelf table: one hex digit per four shelves, lowest bit first).
    /// </summary>
    internal class TelegramResponseStatus
    {
        public TelegramResponseStatus()
        {
        }

        public TelegramResponseStatus(TelegramResponse response, TelegramStatus status)
        {
            this.Response = response;
            this.Status = status;
        }

        public TelegramResponse Response { get; }

        public TelegramStatus Status { get; }

        /// <summary>
        /// Nothing came back from the lift.
        /// </summary>
        public bool Unknown => this.Status == null && this.Response == null;

        public bool Error => this.Status == null || this.Status.Error || this.Response == null || this.Response.Error;

        public short ShelfInAccessPoint => this.GetShort("S");

        public bool IsShelfInAccessPoint => this.ShelfInAccessPoint > 0;

        public string ShelfTableEncoded => this.GetValue("T") ?? string.Empty;

        protected string GetValue(string key)
        {
            return this.Response?.Parameters != null && this.Response.Parameters.TryGetValue(key, out string value) ? value : null;
        }

        protected short GetShort(string key)
        {
            return short.TryParse(this.GetValue(key), out short value) ? value : (short)0;
        }

        public string GetErrorToken()
        {
            if (this.Status == null)
            {
                return "MachineNotResponding";
            }
            if (this.Status.Initializing)
            {
                return "MachineInitializing";
            }
            return null;
        }

        public string GetErrorMessage()
        {
            if (this.Status == null)
            {
                return "no status from the lift";
            }
            if (this.Status.Initializing)
            {
                return "lift is initializing";
            }
            if (this.Status.Error)
            {
                return "request refused by the lift";
            }
            if (this.Response == null)
            {
                return "no response from the lift";
            }
            return this.Response.Error ? $"macro error {this.Response.ER}" : null;
        }

        public override string ToString()
        {
            return $"{this.Status?.ToString() ?? "no status"}; {this.Response?.ToString() ?? "no response"}";
        }
    }

    /// <summary>
    /// Features of the lift read by the read_status_lift_features macro (the response parameters).
    /// </summary>
    internal class TelegramResponseStatusLiftFeatures : TelegramResponseStatus
    {
        public TelegramResponseStatusLiftFeatures(TelegramResponse response, TelegramStatus status)
            : base(response, status)
        {
        }

        public IReadOnlyDictionary<string, string> Features => this.Response?.Parameters ?? new Dictionary<string, string>();
    }
}
