// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight
    }
}
