/*
 * Serves as the console entry point: it turns command-line arguments into properties, prepares
 * logging and configuration, and runs a ModuleHost, returning 0 on success and 1 on failure. In
 * local mode, when Remote is false, it first tries to start the development host and give the
 * process that host's app user model id. It then resolves the environment, loads environment info
 * and opens a rolling log under ModulesLogsPath\ModuleName. It picks the module directory, loads
 * module info, decides whether the console window is shown, and runs the host with no
 * cancellation.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.ConsoleApplication;
using Eldatix.CD.Configuration;
using Eldatix.CD.Environment.Contracts;
using Eldatix.CD.IO;
using Eldatix.CD.Platform;
using Eldatix.CD.Tracing;

namespace Eldatix.CD.Module.HostApp
{
   public sealed class ModuleHostProgram : CDConsoleApp
   {
      /// <summary>
      /// The five-second wait passed to CDDevelopmentHost.TryStart, which is also written into the
      /// start and timeout events.
      /// </summary>
      private static readonly TimeSpan DevelopmentHostReadyTimeout = TimeSpan.FromSeconds(5);

      public ModuleHostProgram()
      {
         // Registering in the constructor lets host events reach the listener's outputs, including
         // the rolling file set up later in MainAsync.
         TraceListener.AddEventSource(ModuleHostEventSource.Log);
      }

      [Argument]
      public string ModuleName { get; set; }

      [Argument]
      public DirectoryInfo Environment { get; set; }

      [Argument]
      public bool Remote { get; set; }

      [Argument]
      public bool LaunchDebugger { get; set; }

      [Argument]
      public Guid InstanceId { get; set; }

      [Argument]
      public bool ShowConsoleWindow { get; set; }

      [Argument]
      public string ModuleDirectory { get; set; }

      protected override async Task<int> MainAsync()
      {
         AppUserModel.TryLoadFromCDEnvVar();

         // Without a ModuleName argument, the name is read from the module info in the current
         // directory. It feeds the console title and the log folder.
         ModuleName = ModuleName ?? GetModuleNameForLogging();
         Console.Title = $"CD Module - {ModuleName}";

         // Development mode is simply the inverse of Remote. It goes to LoadModuleInfo, to
         // ModuleHost and from there to the runtime.
         var developmentMode = !Remote;

         // TryStartDevelopmentHost returns true for AlreadyRunning, Started and TimedOut. The
         // catch below ignores any failure while setting ids, so grouping problems never stop the
         // module.
         if (developmentMode && TryStartDevelopmentHost())
         {
            try
            {
               // Process-level groupping
               AppUserModel.ProcessAppUserModelId = "Eldatix.CD.DevelopmentHost.1.0.0";

               if (AppUserModel != null)
               {
                  AppUserModel.Id = "Eldatix.CD.DevelopmentHost.1.0.0";
                  AppUserModel.RelaunchCommand = CDDevelopmentHost.ExecutableFileName;
                  AppUserModel.RelaunchDisplayName = CDDevelopmentHost.DisplayName;
                  AppUserModel.Commit();
               }
            }
            catch
            {
               // noop
            }
         }

         if (LaunchDebugger)
         {
            RequestDebug($"module {ModuleName}");
         }

         Environment = CDPlatform.EnsureEnvironment(Environment);
         var environmentInfo = CDConfiguration.LoadEnvironmentInfo(Environment.FullName).ValidateSuccessful();
         // For module "Foo", the log lives under ModulesLogsPath\Foo with base name "ModuleHost".
         // The returned path is handed to ModuleHost and then to the runtime.
         var moduleHostLogFile = TraceListener.LogToRollingFlatFile(Path.Combine(environmentInfo.ModulesLogsPath, ModuleName), "ModuleHost");

         Log.AssemblyVersion(typeof(ModuleInstance));
         Log.AssemblyVersion(typeof(CDConsoleApp));
         Log.AssemblyVersion(typeof(CDPlatform));
         Log.AssemblyVersion(typeof(CDTraceListener));

         // Defaults to the current directory; a ModuleDirectory argument replaces it.
         var moduleDirectory = CDDirectoryInfo.CurrentDirectory;

         if (ModuleDirectory != null)
         {
            moduleDirectory = CDDirectoryInfo.GetDirectory(ModuleDirectory);
         }

         var moduleInfo = CDConfiguration.LoadModuleInfo(moduleDirectory, developmentMode).ValidateSuccessful();

         var moduleHost = new ModuleHost
         {
            InstanceId = InstanceId,
            DevelopmentMode = developmentMode,
            EnvironmentInfo = environmentInfo,
            ModuleInfo = moduleInfo,
            ModuleHostLogFile = moduleHostLogFile,
            WindowHandle = WindowHandle
         };

         Log.Initializing(moduleHost.ModuleHostDirectory.FullName, moduleInfo.Location.FullName);

         // show console window only in non-remote mode or if we are launching debugger or if debugger is attached or if explicity set to visible (e.g. via CLI arguments on command line in remote mode)
         WindowVisible = !Remote || LaunchDebugger || Debugger.IsAttached || ShowConsoleWindow || (moduleInfo.Settings?.Value<bool>("showConsole") ?? false);

         try
         {
            // CancellationToken.None means the run ends only when the module returns, fails or its
            // domain is unloaded.
            await moduleHost.RunAsync(CancellationToken.None);
         }
         catch
         {
            // wait only if the window was visible
            if (WindowVisible)
            {
               // Keeps a visible console open so the error output can be read. Without a visible
               // window there is nothing to wait for.
               await PressCtrlCToExit();
            }

            return 1;
         }

         return 0;
      }

      /// <summary>
      /// Maps the start status to whether development-host grouping should be applied. NotInstalled
      /// and any unlisted status return false.
      /// </summary>
      private static bool TryStartDevelopmentHost()
      {
         Log.DevelopmentHostStarting(DevelopmentHostReadyTimeout.ToString());

         switch (CDDevelopmentHost.TryStart(DevelopmentHostReadyTimeout))
         {
            case CDDevelopmentHostStatus.NotInstalled:
               Log.DevelopmentHostNotInstalled();
               return false;
            case CDDevelopmentHostStatus.AlreadyRunning:
               Log.DevelopmentHostAlreadyRunning();
               return true;
            case CDDevelopmentHostStatus.Started:
               Log.DevelopmentHostStarted(CDDevelopmentHost.ExecutableFileName);
               return true;
            case CDDevelopmentHostStatus.TimedOut:
               Log.DevelopmentHostTimedOut(CDDevelopmentHost.ExecutableFileName, DevelopmentHostReadyTimeout.ToString());
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Builds a CDModuleInfo straight from the current directory just to read its Name. The full
      /// load, LoadModuleInfo, comes later in MainAsync.
      /// </summary>
      private static string GetModuleNameForLogging()
      {
         var moduleDefinition = new CDModuleInfo(CDDirectoryInfo.CurrentDirectory);

         return moduleDefinition.Name;
      }

      public static int Main(string[] args)
      {
         // Hands the arguments to the base class's Run for this program type, and the method
         // returns the process exit code it gets back.
         return Run<ModuleHostProgram>(args);
      }

      private static ModuleHostEventSource Log => ModuleHostEventSource.Log;
   }
}
