/*
 * Enumerates five manifest kinds, numbered 0 to 4 in declared order.
 */
namespace Eldatix.CD.Manager.ModuleScripts
{
    public enum ManifestType
    {
        Module,
        PrismModule,
        Application,
        Prerequisite,
        Executable,
    }
}
