/*
 * Declares a contract for creating, loading and saving a configuration with a modified flag, plus
 * a two-value flank enum.
 */
namespace Galrito.CompactTalk.Framework.Configuration
{
    public interface IConfigurationPanel
    {
        bool  CreateNewConfiguration(string path);
        bool LoadConfiguration(string path);
        void SaveConfiguration();
        bool IsModified
        {
            get;
            set;
        }
    }

    public enum SequenceStepFlank
    {
        Positive,

        Negative,
    }
}
