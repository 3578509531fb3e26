namespace Eldatix.TorvaNia.Application.Insights;

/// <summary>
/// A request or dependency record that event callbacks may rename or tag before it starts.
/// </summary>
public interface IApplicationInsightsRequestTelemetry
{
    string Name { get; set; }

    void AddProperty(string name, string value);
}
