/*
 * Names of the two Prism regions; SelectedExecute navigates RootRegion by this name.
 */
namespace Eldatix.CD.Admin.Client
{
    public static class RegionNames
    {
        public static string RootRegion = "RootRegion";

        public static string NavigationRegion = "NavigationRegion";
    }
}
