/*
 * Runs one module assembly inside its own AppDomain and unloads that domain when the run ends or
 * is aborted. RunAsync logs assembly versions and then runs RunCore on a long-running task.
 * RunCore finds the single matching assembly in ModuleInfo.Location and creates a domain whose
 * base is the module directory and whose private bin path is the host directory. It stores
 * settings and environment values as domain data, then creates a ModuleRuntime inside that domain,
 * configures it and calls Run. The _appDomain field is the shared state: RunCore installs and
 * clears it, while Abort can take it from another thread and unload it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldatix.CD.Configuration;
using Eldatix.CD.IO;
using Eldatix.CD.Module.Runtime;
using Eldatix.CD.Platform;

namespace Eldatix.CD.Module.HostApp
{
   public sealed class ModuleHost
   {
      /// <summary>
      /// Null while no module runs. It holds the domain of the current run, so a second RunCore
      /// that finds it set refuses to start.
      /// </summary>
      private AppDomain _appDomain;

      /// <summary>
      /// Base directory of the host's own domain. It becomes the module domain's private bin path
      /// and the runtime's ModuleHostLocation.
      /// </summary>
      public DirectoryInfo ModuleHostDirectory { get; } = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

      public bool DevelopmentMode { get; set; }
      public CDEnvironmentInfo EnvironmentInfo { get; set; }
      public Guid InstanceId { get; set; }
      public CDModuleInfo ModuleInfo { get; set; }
      public IntPtr WindowHandle { get; set; }
      public string ModuleHostLogFile { get; set; }

      /// <summary>
      /// Interlocked.Exchange lets only one caller take the domain, whether that is this method or
      /// RunCore's finally block. Calling it when nothing runs does nothing, and an unload failure
      /// is logged instead of thrown.
      /// </summary>
      public void Abort()
      {
         var appDomain = Interlocked.Exchange(ref _appDomain, null);

         if (appDomain != null)
         {
            try
            {
               // Unloading while runtime.Run is still executing makes that call throw
               // AppDomainUnloadedException in RunCore, which treats it as the expected result of
               // an abort.
               AppDomain.Unload(appDomain);
            }
            catch (CannotUnloadAppDomainException)
            {
               Log.FailedToUnloadAppDomain(appDomain.FriendlyName);
            }
         }
      }

      /// <summary>
      /// The token is not used to start the task; it only reaches RunCore, where it is wired to
      /// runtime.Stop. TaskCanceledException ends the call normally, and any other exception is
      /// logged and rethrown.
      /// </summary>
      public async Task RunAsync(CancellationToken cancellationToken)
      {
         try
         {
            Log.AssemblyVersion(typeof(ModuleHost));
            Log.AssemblyVersion(typeof(ModuleRuntime));

            // LongRunning gives RunCore its own thread, because runtime.Run blocks for as long as
            // the module runs.
            await Task.Factory.StartNew(() => RunCore(cancellationToken), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
         }
         catch (TaskCanceledException)
         {
         }
         catch (Exception ex)
         {
            Log.Failure(ex.ToString());
            throw;
         }
      }

      private AppDomain CreateAppDomain(FileInfo assemblyFile)
      {
         // Adds ".config" after the existing extension, so "C:\m\FooModule.dll" gets ".dll.config"
         // and becomes "C:\m\FooModule.dll.config".
         var configFile = Path.ChangeExtension(assemblyFile.FullName, assemblyFile.Extension + ".config");

         var adSetup = new AppDomainSetup
         {
            DisallowApplicationBaseProbing = true,
            PrivateBinPathProbe = "*",
            ApplicationBase = ModuleInfo.Location.FullName,
            PrivateBinPath = ModuleHostDirectory.FullName,
            ConfigurationFile = configFile,
         };

         return AppDomain.CreateDomain($"ModuleHost AppDomain for {assemblyFile.Name}", AppDomain.CurrentDomain.Evidence, adSetup);
      }

      /// <summary>
      /// Loads T by the file path of the assembly the host itself loaded T from, so the new domain
      /// resolves the same file. T must derive from MarshalByRefObject, so the call returns a proxy
      /// into the module domain.
      /// </summary>
      private T CreateAppDomainInstance<T>() where T : MarshalByRefObject, new()
      {
         return (T)CreateAppDomainInstance(typeof(T).Assembly.Location, typeof(T).FullName);
      }

      private object CreateAppDomainInstance(string assemblyPath, string typeName)
      {
         // Reads the field once into a local, so a concurrent Abort that clears it cannot turn the
         // null check and the call into two different values.
         var appDomain = _appDomain;

         if (appDomain == null)
         {
            throw new InvalidOperationException("Module host AppDomain is not initialized yet.");
         }

         return appDomain.CreateInstanceFromAndUnwrap(assemblyPath, typeName);
      }

      private FileInfo FindModuleAssembly()
      {
         // Exactly one file that passes IsModuleAssembly is accepted. Zero or several matches are
         // both logged and thrown below.
         var fileInfos = ModuleInfo.Location.EnumerateFiles().Where(IsModuleAssembly).ToArray();

         Exception e;

         switch (fileInfos.Length)
         {
            case 0:
               e = new InvalidOperationException("No module assembly found in '" + ModuleInfo.Location.FullName + "'. Module assembly file name must end with 'role.dll' or 'module.dll'.");
               break;
            case 1:
               return fileInfos[0];
            default:
               e = new InvalidOperationException("Multiple module assemblies found in '" + ModuleInfo.Location.FullName + "'. Module assembly file name must end with 'role.dll' or 'module.dll' and there must be only a single one.");
               break;
         }

         Log.ModuleAssemblyNotFound(ModuleInfo.Location.FullName, e.ToString());

         throw e;
      }

      private void RunCore(CancellationToken cancellationToken)
      {
         if (ModuleInfo == null)
         {
            throw Log.WriteException(new InvalidOperationException("ModuleInfo cannot be null"));
         }

         var fileInfo = FindModuleAssembly();

         var appDomain = CreateAppDomain(fileInfo);

         // Installs the new domain only if no other run holds the field. Otherwise the freshly
         // created domain is unloaded and the call fails.
         if (Interlocked.CompareExchange(ref _appDomain, appDomain, null) != null)
         {
            AppDomain.Unload(appDomain);
            throw Log.WriteException(new InvalidOperationException("ModuleHost already initialized."));
         }

         try
         {
            // Must follow the install above, because SetAppDomainData writes through _appDomain.
            SetAppDomainData();

            var runtime = CreateAppDomainInstance<ModuleRuntime>();

            // Cancelling the token calls Stop on the runtime across the domain boundary.
            cancellationToken.Register(() => runtime.Stop());

            // All runtime properties are copied across before Run, which loads the module
            // assembly.
            runtime.DevelopmentMode = DevelopmentMode;
            runtime.InstanceId = InstanceId;
            runtime.ModuleLocation = ModuleInfo.Location.FullName;
            runtime.ModuleHostLocation = ModuleHostDirectory.FullName;
            runtime.ModuleHostLogFile = ModuleHostLogFile;
            runtime.WindowHandle = WindowHandle;

            // NOTE: it loads assembly and runs it
            runtime.Run(fileInfo.FullName);
         }
         catch (AppDomainUnloadedException)
         {
            // expected if module host aborts module
         }
         catch (Exception ex)
         {
            Log.UnhandledException(ex.ToString());
            throw;
         }
         finally
         {
            // Clears the field only if it still holds this run's domain. If Abort already took it,
            // wasThere is null and Abort does the unload instead, so this block does not unload
            // the domain a second time.
            var wasThere = Interlocked.CompareExchange(ref _appDomain, null, appDomain);

            if (wasThere == appDomain)
            {
               AppDomain.Unload(appDomain);
            }
         }
      }

      private void SetAppDomainData()
      {
         // Flattens settings to strings. String tokens keep their raw value, and every other token
         // becomes indented JSON text: "name":"x" gives x, "port":5 gives "5", and an object gives
         // multi-line JSON. Keys are compared ordinally.
         _appDomain.SetData("PackageRoot.Config.AllSettings", ModuleInfo.Settings.Cast<KeyValuePair<string, JToken>>().ToDictionary(x => x.Key, x => x.Value.Type == JTokenType.String ? x.Value.Value<string>() : x.Value.ToString(Formatting.Indented), StringComparer.Ordinal));
         _appDomain.SetData("CD.ModuleName", ModuleInfo.Name);
         _appDomain.SetData("PackageRoot.ModuleManifest", ModuleInfo.ManifestContent.ToString());
         _appDomain.SetData("PackageRoot.EventSources", ModuleInfo.EventSources.ToArray());
         _appDomain.SetData("PackageRoot.ModuleLogsPath", EnvironmentInfo.ModulesLogsPath);
         _appDomain.SetData("PackageRoot.FlatFileVerbosity", EnvironmentInfo.ModuleFlatFileVerbosity);
         _appDomain.SetData("PackageRoot.ConsoleVerbosity", EnvironmentInfo.ModuleConsoleVerbosity);
      }

      /// <summary>
      /// Matches names ending in Role.dll, Module.exe or Module.dll, ignoring case.
      /// Eldatix.CD.Module.dll itself is excluded even though it ends in Module.dll.
      /// </summary>
      private static bool IsModuleAssembly(FileInfo fileInfo)
      {
         if (fileInfo.Name.EndsWith("Role.dll", StringComparison.OrdinalIgnoreCase))
         {
            return true;
         }

         if (fileInfo.Name.EndsWith("Module.exe", StringComparison.OrdinalIgnoreCase))
         {
            return true;
         }

         return fileInfo.Name.EndsWith("Module.dll", StringComparison.OrdinalIgnoreCase) && !fileInfo.Name.Equals("Eldatix.CD.Module.dll", StringComparison.OrdinalIgnoreCase);
      }

      private static ModuleHostEventSource Log => ModuleHostEventSource.Log;
   }
}
