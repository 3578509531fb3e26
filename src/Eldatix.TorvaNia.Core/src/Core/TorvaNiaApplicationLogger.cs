namespace Eldatix.TorvaNia.Core;

/// <summary>
/// Log category of the application's own logger.
/// </summary>
public sealed class TorvaNiaApplicationLogger
{
}
