/*
 * Plain holder for one attachment kind: Collect defaults to true and VisibleToCaller to false.
 */
namespace TorvaNia.Configuration.Shared
{
    public class TopDeskAttachmentSettings
    {
        public bool Collect { get; set; } = true;

        public bool VisibleToCaller { get; set; }
    }
}
