namespace Eldatix.CD.PowerShell.Cmdlets
{
    /// <summary>
    /// The PowerShell module that module scripts import; it is this assembly, deployed beside the
    /// module script runner.
    /// </summary>
    public static class Cmdlets
    {
        public static string ModuleName { get; } = typeof(Cmdlets).Assembly.GetName().Name + ".dll";
    }
}
