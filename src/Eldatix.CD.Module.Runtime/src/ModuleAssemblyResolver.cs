/*
 * Handles AssemblyResolve by looking for a file named after the requested simple name. It tries
 * .dll and then .exe, first in the domain's base directory and then in its relative search path,
 * and loads the first hit. Version and culture are ignored. Null means not found.
 */
using System;
using System.Reflection;

namespace Eldatix.CD.Module.Runtime
{
	internal static class ModuleAssemblyResolver
	{
		public static Assembly Resolve(object sender, ResolveEventArgs args)
		{
			var domain = AppDomain.CurrentDomain;
			var assemblyName = new AssemblyName(args.Name);
			var assembly =
				TryLoadAssembly(domain.BaseDirectory, assemblyName, ".dll") ??
				TryLoadAssembly(domain.BaseDirectory, assemblyName, ".exe") ??
				TryLoadAssembly(domain.RelativeSearchPath, assemblyName, ".dll") ??
				TryLoadAssembly(domain.RelativeSearchPath, assemblyName, ".exe");

			return assembly;
		}

		private static Assembly TryLoadAssembly(
			string directoryName,
			AssemblyName assemblyName,
			string extension)
		{
			// RelativeSearchPath is null when the domain has no private search path.
			if (directoryName == null) return null;
			var assemblyPath = System.IO.Path.Combine(directoryName, assemblyName.Name + extension);
			if (System.IO.File.Exists(assemblyPath)) return Assembly.LoadFrom(assemblyPath);
			return null;
		}
	}
}
