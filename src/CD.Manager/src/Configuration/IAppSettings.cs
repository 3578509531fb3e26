/*
 * Read-only string settings naming application files, platform scripts, a tool library version, a
 * default server URL, event sources and a package id; callers cannot change them through this
 * interface.
 */
namespace Eldatix.CD.Manager.Configuration
{
    public interface IAppSettings
    {
        string AdveonToolLibraryVersion { get; }

        string ClientApplicationFilename { get; }

        string ServerApplicationFilename { get; }

        string AdminClientApplicationFilename { get; }

        string PlatformToolsApplyEnvironmentSettingsScript { get; }

        string PlatformToolsRunModulesScript { get; }

        string DefaultServerHostUrl { get; }

        string EventSourceNames { get; }

        string NugetPackageId { get; }
    }
}
