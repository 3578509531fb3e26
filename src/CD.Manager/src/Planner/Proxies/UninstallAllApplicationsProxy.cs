/*
 * Turns a wrapped application source into a request to remove every installed application: it
 * requests no packages and marks each installed application as to be removed. Other members
 * forward to the wrapped source, and its download failures are raised again from this proxy.
 */
namespace Eldatix.CD.Manager.Planner.Proxies
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Eldatix.CD.Manager.Applications;
  using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;

  public class UninstallAllApplicationsProxy : IApplicationSource
  {
    private readonly IApplicationSource _applicationSource;
    private readonly Action<ApplicationInfoProvider> _initAppInfoProvider;

    public event EventHandler<Exception> DownloadFailed;

    public UninstallAllApplicationsProxy(IApplicationSource applicationSource)
      : this(
          applicationSource,
          null)
    {
    }

    public UninstallAllApplicationsProxy(IApplicationSource applicationSource, Action<ApplicationInfoProvider> initAppInfoProvider)
    {
      this._applicationSource = applicationSource;
      this._initAppInfoProvider = initAppInfoProvider;
      // Forwards download failures from the wrapped source with this proxy as the sender; the
      // handler is never unsubscribed.
      this._applicationSource.DownloadFailed +=
        (sender, exception) => { this.OnDownloadFailed(exception); };
    }

    public IEnumerable<IPackage> GetRequestedPackages()
    {
      yield break;
    }

    public IEnumerable<IPackage> GetAdditionalRequestedPackages()
    {
      yield break;
    }

    public IEnumerable<ApplicationInfoProvider> GetRequestedApplications()
    {
      // The marking and the optional callback are side effects of enumeration. The returned
      // sequence is always empty, so they happen only if a caller actually iterates it, for
      // example with foreach or ToList.
      foreach (var app in this.Applications.Where(x => x.IsInstalled))
      {
        app.SetInstallationState(ApplicationInstallationState.ToBeRemoved);
        this._initAppInfoProvider?.Invoke(app);
      }

      yield break;
    }

    public IEnumerable<ApplicationInfoProvider> Applications => this._applicationSource.Applications;

    public IEnumerable<ApplicationInfoProvider> GetAffectedApplications()
    {
      return this._applicationSource.GetAffectedApplications();
    }

    public System.Threading.Tasks.Task InitializeApplicationInfoProviders()
    {
      return this._applicationSource.InitializeApplicationInfoProviders();
    }

    protected virtual void OnDownloadFailed(Exception e)
    {
      this.DownloadFailed?.Invoke(this, e);
    }
  }
}
