namespace Eldatix.TorvaNia.Application.Insights.Operations;

using System.Text.RegularExpressions;

public static class AIOperationExtensionExtensions
{
    /// <summary>
    /// The property key: "x-selvovel-" and the member's name in lower snake case, so CustomerId gives
    /// "x-selvovel-customer_id", as the request telemetry names it.
    /// </summary>
    public static string ExtendedName(this AIOperationExtension extension)
    {
        return "x-selvovel-" + Regex.Replace(extension.ToString(), "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
    }
}
