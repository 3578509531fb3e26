/*
 * Ranks how a missing file is reported: ignored, warned, or error.
 */
namespace Eldatix.CD.Configuration
{
    public enum MandatoryLevel
    {
        Optional,
        Warning,
        Required,
    }
}
