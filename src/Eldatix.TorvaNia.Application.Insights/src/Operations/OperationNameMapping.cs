namespace Eldatix.TorvaNia.Application.Insights.Operations;

/// <summary>
/// Operation types (the "x-selvovel-operation-type" property) of the operations started by name.
/// </summary>
public static class OperationNameMapping
{
    public const string DeviceSynchronizationOperationName = "DeviceSynchronization";
}
