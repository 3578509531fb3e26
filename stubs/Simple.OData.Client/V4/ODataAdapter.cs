// Stand-in for the Simple.OData.Client package (not the real library).
namespace Simple.OData.Client.V4.Adapter
{
    /// <summary>
    /// The OData v4 protocol adapter. The stand-in speaks v4 JSON in <see cref="ODataClient"/> itself.
    /// </summary>
    public sealed class ODataAdapter
    {
    }
}
