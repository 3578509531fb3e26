using System;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace CD.Installer.CustomActions.Runner
{
    /// <summary>
    /// Does Windows Installer's part for one custom action of CD.Installer.CustomActions: makes the
    /// session from the custom-action data given as name=value arguments (one argument may also hold
    /// several, separated by ';' as the installer passes them), calls the [CustomAction] method of
    /// that name and prints what it returns; the session writes its log to the console. Exits with 0
    /// when the action returns Success, otherwise 1.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: CD.Installer.CustomActions.Runner.exe <custom action> [name=value ...]");
                return 1;
            }

            var assembly = typeof(CustomActions).Assembly;
            var action = assembly.GetExportedTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .SingleOrDefault(method => method.Name == args[0] && method.IsDefined(typeof(CustomActionAttribute)));
            if (action == null)
            {
                Console.Error.WriteLine($"No custom action {args[0]} in {assembly.GetName().Name}");
                return 1;
            }

            var session = new Session(new CustomActionData(string.Join(";", args.Skip(1))));
            var result = (ActionResult)action.Invoke(null, new object[] { session });
            Console.WriteLine($"{args[0]} returned {result}");
            return result == ActionResult.Success ? 0 : 1;
        }
    }
}
