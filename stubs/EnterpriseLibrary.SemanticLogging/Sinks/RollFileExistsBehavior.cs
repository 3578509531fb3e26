// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    /// <summary>
    /// What a roll does when the archive name is taken.
    /// </summary>
    public enum RollFileExistsBehavior
    {
        Overwrite,
        Increment
    }
}
