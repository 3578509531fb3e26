/*
 * Presents a wrapped application source as a request to install one application, chosen by id,
 * while keeping every other installed application. Packages, affected applications, initialization
 * and the application list are forwarded to the wrapped source, and its download failures are
 * raised again from this proxy. Requested applications and packages are built from two lazy
 * iterators: installed applications other than the target, and the target itself once it passes
 * its checks.
 */
namespace Eldatix.CD.Manager.Planner.Proxies
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;

  using Eldatix.CD.Deployment.Contract;
  using Eldatix.CD.Manager.Applications;
  using Eldatix.CD.Manager.Exceptions;
  using Eldatix.CD.Manager.Extensions;
  using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;

  public class InstallApplicationProxy : IApplicationSource
  {
    private readonly string _applicationId;
    private readonly Action<ApplicationInfoProvider> _initAppInfoProvider;
    private readonly IApplicationSource _applicationSource;

    public event EventHandler<Exception> DownloadFailed;

    public InstallApplicationProxy(IApplicationSource applicationSource, string applicationId) : this(
      applicationSource,
      applicationId,
      null)
    {
    }

    public InstallApplicationProxy(IApplicationSource applicationSource, string applicationId, Action<ApplicationInfoProvider> initAppInfoProvider)
    {
      this._applicationSource = applicationSource;
      this._applicationId = applicationId;
      this._initAppInfoProvider = initAppInfoProvider;
      // Re-raises the wrapped source's download failures with this proxy as the sender, so
      // subscribers to the proxy see them; the handler is never unsubscribed.
      this._applicationSource.DownloadFailed +=
        (sender, exception) => { this.OnDownloadFailed(exception); };
    }

    public IEnumerable<IPackage> GetRequestedPackages()
    {
      // Combines the packages already installed by the other applications with the packages
      // selected for the target. The final Distinct applies PackageComparer on top of Union's
      // default-equality deduplication.
      return this.GetInstalledApplications()
        .GetApplicationPackages(x => x.GetInstalledPackages())
        .Union(this.GetApplicationToInstall()
          .GetApplicationPackages(x => x.GetSelectedPackages()))
        .Distinct(new PackageComparer());
    }


    public IEnumerable<IPackage> GetAdditionalRequestedPackages()
    {
      return this._applicationSource.GetAdditionalRequestedPackages();
    }

    public IEnumerable<ApplicationInfoProvider> GetRequestedApplications()
    {
      // Installed applications are yielded before the target, so a caller can receive some of them
      // before the target's checks throw. States are set only as the caller enumerates.
      foreach (var installedApp in this.GetInstalledApplications())
      {
        installedApp.SetInstallationState(ApplicationInstallationState.Installed);
        yield return installedApp;
      }

      foreach (var requestedApp in this.GetApplicationToInstall())
      {
        requestedApp.SetInstallationState(ApplicationInstallationState.ToBeInstalled);
        yield return requestedApp;
      }
    }

    public IEnumerable<ApplicationInfoProvider> Applications => this._applicationSource.Applications;

    public IEnumerable<ApplicationInfoProvider> GetAffectedApplications()
    {
      return this._applicationSource.GetAffectedApplications();
    }

    public Task InitializeApplicationInfoProviders()
    {
      return this._applicationSource.InitializeApplicationInfoProviders();
    }

    private IEnumerable<ApplicationInfoProvider> GetInstalledApplications()
    {
      // Excludes the target so it cannot be reported both as installed and as to be installed.
      return this.Applications.Where(x => x.IsInstalled && !HasId(x, this._applicationId));
    }

    private IEnumerable<ApplicationInfoProvider> GetApplicationToInstall()
    {
      // Because this is an iterator, none of these checks run until the result is enumerated, and
      // they run again on each enumeration.
      var app = this.Applications.FirstOrDefault(x => HasId(x, this._applicationId));
      if (app == null)
      {
        throw new InstallationPlannerException($"Application {this._applicationId} does not exist");
      }

      if (app.IsInstalled)
      {
        throw new InstallationPlannerException($"Application {this._applicationId} is already installed");
      }

      if (!app.PlatformValidation.Validate())
      {
        // Joining a one-element array gives just the validation object's string form as the
        // reason.
        var reason = string.Join(", ", new object[] { app.PlatformValidation });
        throw new InstallationPlannerException($"{this._applicationId}: '{reason}'.");
      }

      // The optional callback runs only after every check has passed and only for the target.
      this._initAppInfoProvider?.Invoke(app);

      yield return app;
    }

    private static bool HasId(ApplicationInfoProvider application, string applicationId)
    {
      // Ids match regardless of case, so "App" and "app" name the same application.
      return string.Equals(application.Id, applicationId, StringComparison.InvariantCultureIgnoreCase);
    }

    protected virtual void OnDownloadFailed(Exception e)
    {
      this.DownloadFailed?.Invoke(this, e);
    }
  }
}
