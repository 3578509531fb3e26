/*
 * Computes which module resources are installed and which are requested, for the base planner to
 * compare. Installed resources come from stored resource records in repair mode, or otherwise from
 * the manifests of installed module packages. Requested ones come from the manifests of requested
 * server module packages found through the locator. Both sides pass through FillDefaults, which
 * copies the name, connection string and managed flag from the stored record with the same alias.
 * Resources are matched by alias and type, every resource counts as affected, order is kept, and
 * validation adds no errors.
 */
namespace Eldatix.CD.Manager.Planner
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Eldatix.CD.Deployment.Contract.Module;
  using Eldatix.CD.Manager.Common.Repositories;
  using Eldatix.CD.Manager.Extensions;
  using Eldatix.CD.Manager.Logging;
  using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
  using Eldatix.CD.Manager.Pkg.Repository;
  using Eldatix.CD.Manager.Pkg.Repository.Contracts;

  /// <summary>
  /// Plans the upgrade or installation of module resources.
  /// </summary>
  internal class ResourceInstallationPlanner : AbstractInstallationPlanner<Resource>
  {
    private readonly InstalledResourcesRepository _installedResourcesRepository;
    private readonly IPackageRepository _installedPackageRepository;

    private readonly IEnumerable<IInstallerPackage> _requestedPackages;
    private readonly bool _repairMode;
    private readonly IPackageLocator _packageLocator;

    public ResourceInstallationPlanner(
        InstalledResourcesRepository installedResourcesRepository,
        IPackageRepository installedPackageRepository,
        IPackageLocator packageLocator,
        IEnumerable<IInstallerPackage> requestedPackages,
        bool repairMode)
        : base(new ResourceComparer())
    {
      this._packageLocator = packageLocator;
      this._requestedPackages = requestedPackages;
      this._repairMode = repairMode;
      this._installedResourcesRepository = installedResourcesRepository;
      this._installedPackageRepository = installedPackageRepository;
    }

    /// <summary>
    /// Returns a list of the currently installed resources.
    /// </summary>
    protected override IEnumerable<Resource> GetInstalledResources()
    {
      // In repair mode the stored records are returned as they are, without reading manifests or
      // applying FillDefaults.
      if (_repairMode)
      {
        return this._installedResourcesRepository.GetAll();
      }
      return this._installedPackageRepository.GetPackages()
        .AsEnumerable()
        .Where(x => x.PackageType.IsModulePackage())
        .Select(x => this._installedPackageRepository.FindManifest<ModuleManifest>(x.Id, x.Version))
        .Where(x => x?.Resources?.Any() == true)
        .SelectMany(x => x.Resources)
        .Select(this.FillDefaults);
    }

    /// <summary>
    /// Returns a list of the requested resources.
    /// </summary>
    protected override IEnumerable<Resource> GetRequestedResources()
    {
      return this._requestedPackages
        .Where(x => x.PackageType.IsServerModulePackage())
        .Select(x => this._packageLocator.FindManifest<ModuleManifest>(x.Id, x.Version))
        .Where(x => x?.Resources?.Any() == true)
        .SelectMany(x => x.Resources)
        .Select(this.FillDefaults);
    }

    protected override bool IsAffectedResource(Resource resource)
    {
      return true;
    }

    protected override IEnumerable<Resource> OrderResources(IEnumerable<Resource> resources)
    {
      return resources;
    }

    protected override IEnumerable<Error> Validate(
        Resource[] toInstall,
        Resource[] toUninstall,
        ResourcePair[] toUpgrade,
        ResourcePair[] toDowngrade,
        ResourcePair[] unchanged)
    {

      // Returns an empty sequence, so this planner adds no validation errors of its own.
      yield break;
    }

    /// <summary>
    /// Mutates and returns the given resource. Example: a manifest resource with alias "db", no
    /// name and no stored record gets Name "db" and IsManaged true. With a stored record, that
    /// record's name, connection string and managed flag overwrite the manifest values.
    /// </summary>
    private Resource FillDefaults(Resource resource)
    {
      var installedResource = this._installedResourcesRepository
          .Get(x => x.Alias == resource.Alias);

      if (installedResource != null)
      {
        resource.Name = installedResource.Name;
        resource.ConnectionString = installedResource.ConnectionString;
        resource.IsManaged = installedResource.IsManaged;
      }
      else
      {
        resource.IsManaged = true;
      }
      // Falls back to the alias when neither the manifest nor the stored record supplies a name.
      if (string.IsNullOrEmpty(resource.Name))
      {
        resource.Name = resource.Alias;
      }
      return resource;
    }

    internal static void LogResult(Result result)
    {
      // Connection strings are never written to the log; a non-empty one appears as "***" and an
      // empty one as nothing.
      Func<Resource, string> formatFunc = pck => $"{pck.Alias} [{pck.ResourceType}] name: {pck.Name} is managed: {pck.IsManaged} connStr: {(string.IsNullOrEmpty(pck.ConnectionString) ? string.Empty : "***")}";

      var requestedNames = string.Join(", ", result.GetRequested().Select(x => formatFunc(x)));
      var installedNames = string.Join(", ", result.GetInstalled().Select(x => formatFunc(x)));
      var toInstallNames = string.Join(", ", result.ToInstall.Select(x => formatFunc(x)));
      var toUninstallNames = string.Join(", ", result.ToUninstall.Select(x => formatFunc(x)));
      // Each pair is written as the installed resource, then "->", then the requested resource.
      var toDowngradeNames = string.Join(", ", result.ToDowngrade.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));
      var toUpgradeNames = string.Join(", ", result.ToUpgrade.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));
      var withoutChangeNames = string.Join(", ", result.WithoutChange.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));
      var errors = string.Join(", ", result.Errors.Select(x => x.CreateLogMessage()));

      // Each category is logged in its own event, in this fixed order, even when its list is
      // empty.
      ManagerEventSource.Log.LogRequestedResources(requestedNames);
      ManagerEventSource.Log.LogInstalledResources(installedNames);
      ManagerEventSource.Log.LogResourcesToInstall(toInstallNames);
      ManagerEventSource.Log.LogResourcesToUninstall(toUninstallNames);
      ManagerEventSource.Log.LogResourcesToUpgrade(toUpgradeNames);
      ManagerEventSource.Log.LogResourcesToDowngrade(toDowngradeNames);
      ManagerEventSource.Log.LogResourcesWithoutChange(withoutChangeNames);
      ManagerEventSource.Log.LogResourcesErrors(errors);
    }

    /// <summary>
    /// Treats two resources as the same when their Alias and ResourceType both match. The hash
    /// combines the same two fields, with null fields counting as zero, so equal resources always
    /// hash alike.
    /// </summary>
    private class ResourceComparer : IEqualityComparer<Resource>
    {
      public bool Equals(Resource x, Resource y)
      {
        // Two nulls are equal; a null and a non-null resource never are.
        if (x == null && y == null) return true;
        if (x == null || y == null) return false;
        return x.Alias == y.Alias && x.ResourceType == y.ResourceType;
      }

      public int GetHashCode(Resource obj)
      {
        return ((obj?.Alias?.GetHashCode() ?? 0) * 397) ^ (obj?.ResourceType?.GetHashCode() ?? 0);
      }
    }
  }
}
