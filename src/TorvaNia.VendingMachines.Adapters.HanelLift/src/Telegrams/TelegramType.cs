namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    /// <summary>
    /// Kind of telegram: "U XR" request to the lift, "V XS" status (request accepted or refused),
    /// "V XI" information (prompt shown on the lift), "V XA" response (macro executed).
    /// </summary>
    internal enum TelegramType
    {
        Request,
        Status,
        Information,
        Response
    }
}
