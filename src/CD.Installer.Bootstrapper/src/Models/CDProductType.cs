namespace Eldatix.CD.Installer.Bootstrapper.Models
{
    /// <summary>
    /// An installed Windows Installer package or a Burn bundle.
    /// </summary>
    public enum CDProductType
    {
        Msi,
        Bundle
    }
}
