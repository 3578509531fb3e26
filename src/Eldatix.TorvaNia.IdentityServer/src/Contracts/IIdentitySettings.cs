/*
 * Per-customer display settings returned by GetSettingsAsync: language, date format, news feed,
 * and the Moment arrays.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentitySettings
    {
        string Language { get; }
        string DateTimeFormat { get; }
        string NewsFeedAddress { get; }
        bool IsNewsFeedEnabled { get; }
        string[] MomentAbbreviations { get; }
        long[] MomentUntils { get; }
        int[] MomentOffsets { get; }
    }
}
