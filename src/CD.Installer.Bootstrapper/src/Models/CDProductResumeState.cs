namespace Eldatix.CD.Installer.Bootstrapper.Models
{
    /// <summary>
    /// Resume state of an installed product; DontKnow when it was not read.
    /// </summary>
    public enum CDProductResumeState
    {
        DontKnow,
        None,
        Interrupted,
        RebootPending,
        Arp
    }
}
