using System;
using System.Linq;
using Microsoft.AspNet.OData.Routing;
using Microsoft.OData;

/// <summary>
/// Reads OData paths as the OData version the controllers were written for: keys in parentheses only
/// ("GridSettings('g1')"), and a path with a segment the model does not know (such as
/// "Items/ItemLocationCounts" or "CustomerSettings/GetCustomerLogo") is no OData path and goes to the
/// Web API routes; OData 7 would take it for a key or an unresolved segment of the entity set.
/// </summary>
public sealed class KnownSegmentsODataPathHandler : BackslashAndSlashEscapeODataPathHandler
{
    public KnownSegmentsODataPathHandler()
    {
        UrlKeyDelimiter = ODataUrlKeyDelimiter.Parentheses;
    }

    public override ODataPath Parse(string serviceRoot, string odataPath, IServiceProvider requestContainer)
    {
        var path = base.Parse(serviceRoot, odataPath, requestContainer);
        return path != null && path.Segments.OfType<UnresolvedPathSegment>().Any() ? null : path;
    }
}
