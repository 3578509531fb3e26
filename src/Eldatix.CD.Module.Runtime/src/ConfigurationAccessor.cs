/*
 * Rewrites connection strings in the loaded application configuration at run time. A
 * connectionStrings entry whose whole value is a bracketed placeholder such as "[Main]" is
 * replaced by the module setting "ConnectionStrings.Main". System.Configuration marks loaded
 * sections read-only, so the extension methods set its private read-only fields by reflection.
 * UpdateConnectionStrings clears those flags only around each write.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Eldatix.CD.Module.Runtime
{
	internal static class ConfigurationExtension
	{
		/// <summary>
		/// These names must match non-public fields of System.Configuration. Mono names the element
		/// flag "readOnly" and has no separate collection flag.
		/// </summary>
		private static readonly FieldInfo CollectionReadOnly = typeof(ConfigurationElementCollection).GetField(
			"bReadOnly",
			BindingFlags.Instance | BindingFlags.NonPublic);

		private static readonly FieldInfo ElementReadOnly = typeof(ConfigurationElement).GetField(
			"_bReadOnly",
			BindingFlags.Instance | BindingFlags.NonPublic) ?? typeof(ConfigurationElement).GetField(
			"readOnly",
			BindingFlags.Instance | BindingFlags.NonPublic);

		public static void SetReadOnly(
			[NotNull]
			this ConfigurationElement element,
			bool value)
		{
			if (element == null) throw new ArgumentNullException(nameof(element));
			ElementReadOnly.SetValue(element, value);
		}

		public static void SetReadOnly(
			[NotNull]
			this ConfigurationElementCollection collection,
			bool value)
		{
			if (collection == null) throw new ArgumentNullException(nameof(collection));
			ElementReadOnly.SetValue(collection, value);
			// The collection-level field is optional. When that lookup returned null, only the
			// element-level flag changes.
			CollectionReadOnly?.SetValue(collection, value);
		}
	}

	internal sealed class ConfigurationAccessor
	{
		private static readonly Regex ReplacementRegex = new Regex(@"^\[(.*)\]$");

		private readonly IReadOnlyDictionary<string, string> _settings;

		public ConfigurationAccessor(IReadOnlyDictionary<string, string> settings)
		{
			if (settings == null) throw new ArgumentNullException(nameof(settings));
			_settings = settings;
		}

		[NotNull]
		[ExcludeFromCodeCoverage]
		private IReadOnlyDictionary<string, string> GetConnectionStrings()
		{
			// Matching ignores case and drops the prefix, so "connectionstrings.Main" becomes key
			// "Main". The wrapper makes an unknown key give null instead of throwing. ToDictionary
			// throws if two settings differ only by case.
			return new NonThrowingReadOnlyDictionary<string, string>(
				_settings
					.Where(e => e.Key.StartsWith("ConnectionStrings.", StringComparison.OrdinalIgnoreCase))
					.ToDictionary(
						e => e.Key.Substring("ConnectionStrings.".Length),
						e => e.Value,
						StringComparer.OrdinalIgnoreCase));
		}

		[ExcludeFromCodeCoverage]
		public void UpdateConnectionStrings()
		{
			var connectionStrings = GetConnectionStrings();

			var section = ConfigurationManager.ConnectionStrings;

			// The query is lazy and runs inside the loop below. A placeholder with no matching
			// setting looks up null and is filtered out, so that entry keeps its value.
			var settingsToUpdate = section
				.Cast<ConnectionStringSettings>()
				.Select(
					el => new
					{
						el,
						replacement = ReplacementRegex.Match(el.ConnectionString)
					})
				.Where(e => e.replacement.Success)
				.Select(
					e => new
					{
						e.el,
						newValue = connectionStrings[e.replacement.Groups[1].Value]
					})
				.Where(e => e.newValue != null)
				.Select(e => new { e.el, e.newValue });

			// The section must be writable before any element changes. The finally blocks restore
			// read-only state even if an assignment throws.
			section.SetReadOnly(false);
			try
			{
				foreach (var entry in settingsToUpdate)
				{
					entry.el.SetReadOnly(false);
					try
					{
						entry.el.ConnectionString = entry.newValue;
					}
					finally
					{
						entry.el.SetReadOnly(true);
					}
				}
			}
			finally
			{
				section.SetReadOnly(true);
			}
		}
	}
}
