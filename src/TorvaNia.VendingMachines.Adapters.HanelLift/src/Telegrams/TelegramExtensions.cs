/*
 * Wraps a TelegramStatusAndResponse into the status or lift-features view by passing its Response
 * and Status to the matching constructor; nothing is parsed or checked here.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    internal static class TelegramExtensions
    {
        public static TelegramResponseStatus ToStatus(this HanelLift.TelegramStatusAndResponse telegram)
        {
            return new TelegramResponseStatus(telegram.Response, telegram.Status);
        }

        public static TelegramResponseStatusLiftFeatures ToStatusLiftFeatures(this HanelLift.TelegramStatusAndResponse telegram)
        {
            return new TelegramResponseStatusLiftFeatures(telegram.Response, telegram.Status);
        }
    }
}
