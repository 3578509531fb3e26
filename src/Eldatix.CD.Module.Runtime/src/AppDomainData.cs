/*
 * Reads named values that a host stored in an AppDomain and casts them to the requested type,
 * throwing InvalidOperationException when a key is absent or holds null. The constants are the
 * keys the module runtime reads, and the internal overload reads the current domain.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Module.Runtime
{
	public static class AppDomainData
	{
		public const string EventSources = "PackageRoot.EventSources";
		public const string EventLevelConsole = "PackageRoot.ConsoleVerbosity";
		public const string EventLevelFlatFile = "PackageRoot.FlatFileVerbosity";
		public const string ModuleLogsPath = "PackageRoot.ModuleLogsPath";
		public const string ModuleManifest = "PackageRoot.ModuleManifest";
		public const string ModuleName = "CD.ModuleName";
		public const string Settings = "PackageRoot.Config.AllSettings";

		public static T GetData<T>(this AppDomain appDomain, string name)
		{
			if (appDomain == null) throw new ArgumentNullException(nameof(appDomain));
			object value = appDomain.GetData(name);
			if (value == null)
			{
				throw new InvalidOperationException(
					$"Missing data '{name}' in AppDomain '{appDomain.FriendlyName}.");
			}
			// The cast only unboxes or converts the reference and never changes the stored value,
			// so a stored object of another type throws InvalidCastException.
			return (T)value;
		}

		internal static T GetData<T>(string name)
		{
			return GetData<T>(AppDomain.CurrentDomain, name);
		}
	}
}
