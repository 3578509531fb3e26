using Eldatix.TorvaNia.Core.Extensions;

namespace Eldatix.TorvaNia.ShopFloorInterface;

/// <summary>
/// Starts the shop-floor interface web app on the addresses of its settings (ApplicationConfiguration:BaseUri and
/// AlternativeBaseUris) with the settings prefix SFI.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Application.Run<Startup>();
    }
}
