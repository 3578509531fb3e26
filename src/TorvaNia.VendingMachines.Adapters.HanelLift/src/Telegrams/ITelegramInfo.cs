namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    /// <summary>
    /// What every telegram received from the lift carries.
    /// </summary>
    internal interface ITelegramInfo
    {
        string LiftNo { get; }

        short AccessPoint { get; }

        string RequestId { get; }

        bool Error { get; }
    }
}
