/*
 * Runs a console installation through an injected installer. The constructor echoes installer
 * events to standard output and reads the source location once. Plan sets the mode options, loads
 * that source, can validate each application, and then builds the plan. DownloadPackages reads the
 * planner state that Plan leaves on the shared installer, so Plan must run first. ApplyChanges
 * passes through to the installer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;

namespace Eldatix.CD.Manager.Console
{
    /// <summary>
    /// Exported without a contract type, so importers ask for ConsoleInstaller itself rather than
    /// an interface.
    /// </summary>
    [Export]
    class ConsoleInstaller
    {
        private readonly IInstaller _installer;
        private readonly IInstallUiFactory _installUiFactory;
        private readonly GlobalConfiguration _globalConfiguration;

        private readonly string _source;

        [ImportingConstructor]
        public ConsoleInstaller(IInstallUiFactory installUiFactory, IInstaller installer, GlobalConfiguration globalConfiguration)
        {
            _installUiFactory = installUiFactory;
            _installer = installer;
            _globalConfiguration = globalConfiguration;

            // Each handler writes one line per event; a null progress message prints as an empty
            // line.
            _installer.Started += (sender, args) =>
            {
                System.Console.WriteLine("Installation started");
            };

            _installer.Completed += (sender, args) =>
            {
                System.Console.WriteLine($"Installation completed.\nResult: {args.InstallationResultType} {args.Message}");
            };

            _installer.ProgressMessage += (sender, msg) =>
            {
                System.Console.WriteLine(msg ?? "");
            };

            // The source location is read only once, so Plan keeps using this value even if the
            // configuration changes later.
            _source = globalConfiguration.InstallerSettings.SourceLocation;
        }

        public PlanResult Plan(
            Func<IApplicationSource, IApplicationSource> getApplicationSourceProxy, 
            bool isServerMode,
            bool forcePackageDownload,
            bool isRepairMode,
            bool validate)
        {
            // These flags are set before the source is loaded, so they are already in place for
            // the load and planning that follow.
            _globalConfiguration.InstallerSettings.IsServerMode = isServerMode;
            _installer.Options.ForcePackageDownloadFromInstallationSource = forcePackageDownload;
            
            // Wait blocks until the async switch finishes, and a failure comes out as an
            // AggregateException.
            _installer.SetNewInstallationSourceAsync(_source, getApplicationSourceProxy).Wait();

            // Validation problems are collected instead of thrown, so planning still runs. A null
            // result is recorded as a failure with a generic message.
            var validationErros = new List<ValidationError>();
            if (validate)
            {
                foreach (var applicationInfo in _installer.ApplicationSource.Applications)
                {
                    var res = applicationInfo.ValidateAsync().Result;
                    if (res == null)
                    {
                        validationErros.Add(new ValidationError(applicationInfo.Id, new[] { "Validation failed" }));
                    }
                    else if (!res.IsValid)
                    {
                        validationErros.Add(new ValidationError(applicationInfo.Id, res.Errors));
                    }
                }
            }

            // Repair mode is switched on before Plan so the plan is built with it. This method
            // never sends false.
            if (isRepairMode) _installer.SetRepairModeAsync(true).Wait();
            _installer.Plan();
            // The SQL Server filtering acts on the plan that Plan has just produced.
            _installer.InstallationPlanner.FilterOutSqlServerPackageIfNeccessary();

            // The installer's own planner object is returned, not a snapshot of it.
            return new PlanResult(_installer.InstallationPlanner, _installer.IsElevationRequired, validationErros.ToArray());
        }

        public class PlanResult
        {
            public PlanResult(InstallationPlanner planner, bool isElevationRequired, ValidationError[] errors)
            {
                Planner = planner;
                Errors = errors;
                IsElevationRequired = isElevationRequired;
            }

            public InstallationPlanner Planner { get; }
            public ValidationError[] Errors { get; }
            public bool IsElevationRequired { get; }
        }

        public class ValidationError
        {
            public ValidationError(string packageId, string[] messages)
            {
                PackageId = packageId;
                Messages = messages;
            }

            public string PackageId { get; }
            public string[] Messages { get; }
        }

        public bool ApplyChanges()
        {
            return _installer.ApplyChanges();
        }

        public int DownloadPackages(CancellationToken cancellationToken)
        {
            // Combines new installs with the requested side of upgrades, drops duplicates by
            // equality, and keeps only the entries marked ShouldDownload. The query is deferred,
            // so it runs inside Download.
            var packages = _installer.InstallationPlanner.PackagePlannerResult.ToInstall.Union(_installer.InstallationPlanner.PackagePlannerResult.ToUpgrade.Select(x => x.Requested)).Where(x => x.ShouldDownload).Select(x => x.ToPackage());

            // Cancellation is checked once before starting; the token is then handed to Download
            // for use during the transfer.
            cancellationToken.ThrowIfCancellationRequested();
            _installer.PackageDownloader.Download(packages, cancellationToken);
            // Returns 0 whenever Download returns without throwing.
            return 0;
        }
    }
}
