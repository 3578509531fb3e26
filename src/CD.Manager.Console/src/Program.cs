using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using CommandLine;
using Eldatix.AP.SingleInstanceApplication;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner.Proxies;

namespace Eldatix.CD.Manager.Console
{
    /// <summary>
    /// Runs the one action the options name and exits with the code ManagerApplication defines for
    /// it; without an action only the start-up (self-update) runs.
    /// </summary>
    class Program : SingleInstanceConsoleApplication
    {
        private Program()
            : base(ManagerApplication.ConsoleApplicationName, SingleAppInstanceMode.OnlyIfSameAppLocationRunning)
        {
        }

        protected override int OtherInstanceRunningExitCode => ManagerApplication.OtherInstanceRuningExitCode;

        static void Main(string[] args)
        {
            // Mono has no WPF: the installer UI contract names FrameworkElement and the single-instance
            // library holds a WPF Application, so on Unix empty types of those names let the types
            // load (none of them is used by the console).
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                AppDomain.CurrentDomain.AssemblyResolve += ResolvePresentationFramework;

            new Program();
        }

        private static readonly Lazy<Assembly> PresentationFramework = new Lazy<Assembly>(() =>
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("PresentationFramework");
            module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public).CreateType();
            var exitEventArgs = module.DefineType("System.Windows.ExitEventArgs", TypeAttributes.Public, typeof(EventArgs));
            exitEventArgs.CreateType();
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public);
            var onExit = application.DefineMethod("OnExit", MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(void), new Type[] { exitEventArgs });
            onExit.GetILGenerator().Emit(OpCodes.Ret);
            application.CreateType();
            return assembly;
        });

        private static Assembly ResolvePresentationFramework(object sender, ResolveEventArgs args)
        {
            return new AssemblyName(args.Name).Name == "PresentationFramework" ? PresentationFramework.Value : null;
        }

        protected override void OnStartupFirstInstance(SingletonApplication singletonApplication, string[] args)
        {
            var exitCode = Run(singletonApplication, args);
            // Releases the single-instance lock and channel before the process ends.
            singletonApplication.Dispose();
            singletonApplication.Exit(exitCode);
        }

        private static int Run(SingletonApplication singletonApplication, string[] args)
        {
            try
            {
                var initResult = ManagerApplication.Initialize<Options>(typeof(Program).Assembly, singletonApplication, args, (assembly, splashScreen) => { });
                var options = Parser.Default.ParseArguments<Options>(args).Value;
                var container = initResult.CompositionContainer;
                var consoleInstaller = container.GetExportedValue<ConsoleInstaller>();
                var installer = container.GetExportedValue<IInstaller>();
                installer.Options.StartClient = options.StartClient;

                var settings = string.IsNullOrEmpty(options.ApplicationSettings) ? null : InstallerSettingsRepository.Load(options.ApplicationSettings);
                Action<ApplicationInfoProvider> applySettings = application =>
                {
                    if (settings?.Settings != null)
                        application.SetApplicationConfiguration(settings.Settings);
                    if (settings?.DiscoveryRegistrations != null)
                        application.SetDiscoveryRegistrations(settings.DiscoveryRegistrations);
                };

                Func<IApplicationSource, IApplicationSource> proxy;
                if (!string.IsNullOrEmpty(options.ApplicationToInstall))
                    proxy = source => new InstallApplicationProxy(source, options.ApplicationToInstall, applySettings);
                else if (!string.IsNullOrEmpty(options.ApplicationToUpgrade))
                    proxy = source => new UpgradeApplicationProxy(source, options.ApplicationToUpgrade, applySettings);
                else if (!string.IsNullOrEmpty(options.ApplicationToUninstall))
                    proxy = source => new UninstallApplicationProxy(source, options.ApplicationToUninstall);
                else if (options.UninstallAll)
                    proxy = source => new UninstallAllApplicationsProxy(source);
                else if (options.AutoUpdate || options.CheckForUpdates || options.DownloadUpdates)
                    proxy = source => new UpdateAllApplicationsProxy(source);
                else if (options.IsRepairMode)
                    proxy = null;
                else
                    return 0;

                var planResult = consoleInstaller.Plan(proxy, options.ServerMode, options.ForcePackageDownload, options.IsRepairMode, !string.IsNullOrEmpty(options.ApplicationToInstall));
                foreach (var error in planResult.Errors)
                    System.Console.Error.WriteLine($"{error.PackageId}: {string.Join(", ", error.Messages)}");
                foreach (var error in planResult.Planner.Errors)
                    System.Console.Error.WriteLine($"{error.PackageId}: {error.ErrorTypeMessage}");
                if (planResult.Errors.Any() || !planResult.Planner.IsValid)
                    return ManagerApplication.ErrorExitCode;

                if (options.CheckForUpdates)
                {
                    var result = planResult.Planner.PackagePlannerResult;
                    if (!result.ToInstall.Any() && !result.ToUpgrade.Any())
                        return ManagerApplication.NoUpdateAvailableExitCode;
                    if (options.WithElevationCheck && planResult.IsElevationRequired && !initResult.IsElevated)
                        return ManagerApplication.NotElevatedExitCode;

                    var installerSettings = container.GetExportedValue<GlobalConfiguration>().InstallerSettings;
                    return installerSettings.IsClientInstalled && !installerSettings.IsServerInstalled
                        ? ManagerApplication.UpdateAvailableExitCode
                        : ManagerApplication.UpdateNotNecessaryExitCode;
                }

                if (options.DownloadUpdates)
                {
                    try
                    {
                        return consoleInstaller.DownloadPackages(CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        System.Console.Error.WriteLine(ex.Message);
                        return ManagerApplication.ErrorExitCode;
                    }
                }

                if (installer.RestartManager.RestartElevatedIfNeeded(installer.ApplicationSource))
                    return ManagerApplication.RestartInElevatedModeExitCode;

                return consoleInstaller.ApplyChanges() ? 0 : ManagerApplication.ErrorExitCode;
            }
            catch (Exception ex)
            {
                System.Console.Error.WriteLine(ex);
                return ManagerApplication.ErrorExitCode;
            }
        }
    }
}
