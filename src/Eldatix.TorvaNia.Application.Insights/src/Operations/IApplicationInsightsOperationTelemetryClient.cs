namespace Eldatix.TorvaNia.Application.Insights.Operations;

using System.Collections.Generic;

public interface IApplicationInsightsOperationTelemetryClient
{
    IApplicationInsightsOperation StartOperation(string name, string type = null, IDictionary<string, string> parameters = null);
}
