/*
 * Reads the UseCostAllocation setting as a boolean and throws when it is missing or empty.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Settings
{
	internal static class SettingValueExtensions
	{
		public static bool GetUseCostAllocationSetting(this ISettingValueService service)
		{
			// SingleOrDefault throws if two settings share this id.
			var value = service.Get().SingleOrDefault(x => x.Id == "UseCostAllocation")?.Value;

			if (string.IsNullOrEmpty(value))
			{
				throw new InvalidOperationException("Missing setting value UseCostAllocation");
			}

			// bool.Parse accepts only "true" or "false", ignoring case, and throws FormatException
			// otherwise.
			return bool.Parse(value);
		}
	}
}
