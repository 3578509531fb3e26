using System;
using System.IO;
using System.Threading.Tasks;
using Eldatix.CD.ConsoleApplication;
namespace Eldatix.CD.Configuration.ApplySettings
{
  internal sealed class ApplySettingsProgram : CDConsoleApp
  {
    /// <summary>
    /// Path to the "setup data" JSON file containing settings data to be applied to
    /// configured modules.
    /// </summary>
    [Argument(Mandatory=true, Position=0)]
    public FileInfo SetupDataFile { get; set; }

    /// <summary>
    /// Path to the module folder.
    /// </summary>
    [Argument(Mandatory=false, Position=1)]
    public DirectoryInfo ModuleFolder { get; set; }

    /// <summary>
    /// Errors are printed before warnings, both to standard error. Any error gives exit code 1;
    /// otherwise the exit code comes from the base class.
    /// </summary>
    protected override Task<int> MainAsync()
    {
      // ModuleFolder may be null, since its argument is optional.
      var applier = new SetupDataApplier(SetupDataFile, ModuleFolder);

      var result = applier.Apply();

      foreach (var error in result.Errors)
      {
        Console.Error.WriteLine(error);
      }

      foreach (var warning in result.Warnings)
      {
        Console.Error.WriteLine(warning);
      }

      return result.Success ? base.MainAsync() : Task.FromResult(1);
    }

    private static int Main(string[] args)
    {
      return Run<ApplySettingsProgram>(args);
    }
  }
}
