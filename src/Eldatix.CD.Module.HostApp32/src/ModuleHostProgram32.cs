/*
 * Entry point that passes its arguments to ModuleHostProgram.Main and returns that exit code
 * unchanged.
 */
namespace Eldatix.CD.Module.HostApp32
{
    using System.Reflection;

    using Eldatix.CD.Module.HostApp;

    public static class ModuleHostProgram32
    {
        public static int Main(string[] args)
        {
            return ModuleHostProgram.Main(args);
        }
    }
}
