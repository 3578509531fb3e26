/*
 * Derives service figures for a serialized item instance from its item's service calibration:
 * picks left, picked time left, and the next service trigger time. Each public calculation has one
 * overload that reads the fields from a SerializedItemInstance and one that takes them directly; a
 * null instance supplies null for every field. The two date calculations share CalculateTriggers,
 * which builds up to three candidate dates, and each keeps the candidate closest to the current
 * UTC time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Extensions
{
	public static class ItemInstanceHelper
	{
		public static int? CalculateNumOfPicksRemaining(Item item, SerializedItemInstance itemInstance)
		{
			return CalculateNumOfPicksRemaining(item, itemInstance?.InstanceStatus, itemInstance?.NumberOfTimesUsed);
		}

		public static int? CalculateNumOfPicksRemaining(
			Item item, SerializedInstanceStatus? instanceStatus, int? numberOfTimesUsed)
		{
			int? result = null;
			// Only InService suppresses the count; any other status, including null, is
			// calculated.
			if (instanceStatus == SerializedInstanceStatus.InService)
			{
				return result;
			}

			// A null calibration or a limit of zero or less leaves the result null. A limit of 10
			// with 3 uses gives 7. A null use count counts as 0, and overuse gives a negative
			// number.
			if (item.HasServiceCalibration && item.ServiceCalibration?.NumberOfTimesUsed > 0)
			{
				result = item.ServiceCalibration.NumberOfTimesUsed - numberOfTimesUsed.GetValueOrDefault();
			}

			return result;
		}

		public static TimeSpecification CalculatePickedTimeRemaining(Item item, SerializedItemInstance itemInstance)
		{
			return CalculatePickedTimeRemaining(item, itemInstance?.InstanceStatus, itemInstance?.PickedSeconds);
		}

		public static TimeSpecification CalculatePickedTimeRemaining(
			Item item, SerializedInstanceStatus? instanceStatus, long? pickedSeconds)
		{
			// Only New, Used and Refurbished instances get a value; a null status returns null.
			if (!IsCalculationAllowedState(instanceStatus))
			{
				return null;
			}

			long? numOfSeconds = null;
			if (item.HasServiceCalibration)
			{
				numOfSeconds = item.ServiceCalibration.TimePicked.GetNumOfSeconds();
			}

			// When picked seconds are unknown, the full calibrated time is returned.
			if (numOfSeconds != null && pickedSeconds != null)
			{
				numOfSeconds -= pickedSeconds;
			}

			return numOfSeconds?.GetFromSeconds();
		}

		public static DateTimeOffset? CalculateClosestServiceTriggerTime(Item item, SerializedItemInstance itemInstance)
		{
			return CalculateClosestServiceTriggerTime(
				item,
				itemInstance?.InstanceStatus,
				itemInstance?.TargetServiceDate,
				itemInstance?.TimeFirstUse,
				itemInstance?.LastService,
				itemInstance?.CreatedOn);
		}

		public static DateTimeOffset? CalculateClosestServiceTriggerTime(Item item, SerializedInstanceStatus? instanceStatus,
			DateTimeOffset? targetServiceDate, DateTimeOffset? timeFirstUse, DateTimeOffset? lastService, DateTimeOffset? instanceCreatedOn)
		{
			// Unlike the other calculations, every status except ForService is accepted here,
			// including null.
			if (instanceStatus == SerializedInstanceStatus.ForService)
			{
				return null;
			}

			var now = DateTimeOffset.UtcNow;

			var triggers = CalculateTriggers(item, targetServiceDate, timeFirstUse, lastService, instanceCreatedOn);
			var list = new List<DateTimeOffset>();
			if (triggers.Item1 != null) list.Add(triggers.Item1.Value);
			if (triggers.Item2 != null) list.Add(triggers.Item2.Value);
			if (triggers.Item3 != null) list.Add(triggers.Item3.Value);

			DateTimeOffset? result = null;
			if (list.Count > 0)
			{
				// Closest means the smallest absolute distance from now, so an overdue trigger 2
				// hours ago beats one due in 5 hours. OrderBy is stable, so ties keep the order
				// target date, first use, interval.
				result = list.OrderBy(t => Math.Abs(now.Ticks - t.Ticks)).First();
			}

			return result;
		}

		public static DateTimeOffset? CalculateServiceIntervalEnds(Item item, SerializedItemInstance itemInstance)
		{
			return CalculateServiceIntervalEnds(
				item,
				itemInstance?.InstanceStatus,
				itemInstance?.TargetServiceDate,
				itemInstance?.TimeFirstUse,
				itemInstance?.LastService,
				itemInstance?.CreatedOn);
		}

		public static DateTimeOffset? CalculateServiceIntervalEnds(Item item, SerializedInstanceStatus? instanceStatus,
			DateTimeOffset? targetServiceDate, DateTimeOffset? timeFirstUse, DateTimeOffset? lastService, DateTimeOffset? instanceCreatedOn)
		{
			if (!IsCalculationAllowedState(instanceStatus))
			{
				return null;
			}

			var now = DateTimeOffset.UtcNow;

			var triggers = CalculateTriggers(item, targetServiceDate, timeFirstUse, lastService, instanceCreatedOn);
			var list = new List<DateTimeOffset>();
			// The target service date is left out here, so only the first-use and interval
			// deadlines are compared.
			if (triggers.Item2 != null) list.Add(triggers.Item2.Value);
			if (triggers.Item3 != null) list.Add(triggers.Item3.Value);

			DateTimeOffset? result = null;
			if (list.Count > 0)
			{
				result = list.OrderBy(t => Math.Abs(now.Ticks - t.Ticks)).First();
			}

			return result;
		}

		/// <summary>
		/// Each element is null when its rule does not apply. The third element is the interval
		/// deadline counted from the last service, not the last service time itself.
		/// </summary>
		private static (DateTimeOffset? targetServiceDate, DateTimeOffset? firstUseTime, DateTimeOffset? lastServiceTime) CalculateTriggers(
			Item item, DateTimeOffset? targetServiceDate, DateTimeOffset? timeFirstUse, DateTimeOffset? lastService, DateTimeOffset? instanceCreatedOn)
		{
			DateTimeOffset? triggerTargetServiceDate = null;
			// A target service date is passed through unchanged, but only for items with service
			// calibration.
			if (item.HasServiceCalibration && targetServiceDate != null)
			{
				triggerTargetServiceDate = targetServiceDate;
			}

			DateTimeOffset? triggerFirstUseTime = null;
			if (timeFirstUse != null && item.HasServiceCalibration &&
				item.ServiceCalibration.TimeAfterFirstUse != null &&
				item.ServiceCalibration.TimeAfterFirstUse.Units != null &&
				item.ServiceCalibration.TimeAfterFirstUse.Value != null)
			{
				triggerFirstUseTime = timeFirstUse;
				// A value of 3 in weeks adds 21 days, and months use calendar months. Any other
				// unit leaves the first-use time unshifted.
				if (item.ServiceCalibration.TimeAfterFirstUse.Units == Domain.Model.Lookups.TimeUnits.Hours)
				{
					triggerFirstUseTime = triggerFirstUseTime.Value.AddHours(item.ServiceCalibration.TimeAfterFirstUse.Value.Value);
				}
				else if (item.ServiceCalibration.TimeAfterFirstUse.Units == Domain.Model.Lookups.TimeUnits.Days)
				{
					triggerFirstUseTime = triggerFirstUseTime.Value.AddDays(item.ServiceCalibration.TimeAfterFirstUse.Value.Value);
				}
				else if (item.ServiceCalibration.TimeAfterFirstUse.Units == Domain.Model.Lookups.TimeUnits.Weeks)
				{
					triggerFirstUseTime = triggerFirstUseTime.Value.AddDays(item.ServiceCalibration.TimeAfterFirstUse.Value.Value * 7);
				}
				else if (item.ServiceCalibration.TimeAfterFirstUse.Units == Domain.Model.Lookups.TimeUnits.Months)
				{
					triggerFirstUseTime = triggerFirstUseTime.Value.AddMonths(item.ServiceCalibration.TimeAfterFirstUse.Value.Value);
				}
			}

			DateTimeOffset? triggerTime = null;
			// Only Days, Hours or Weeks being set enables this trigger. The amount added is
			// whatever GetNumOfSeconds returns for the whole interval, or 0 when that is null.
			if (item.HasServiceCalibration && item.ServiceCalibration.TimeInterval != null &&
				(item.ServiceCalibration.TimeInterval.Days != null ||
				item.ServiceCalibration.TimeInterval.Hours != null ||
				item.ServiceCalibration.TimeInterval.Weeks != null))
			{
				// The interval counts from the last service, else from the instance's creation,
				// else from now.
				triggerTime = lastService ?? instanceCreatedOn ?? DateTimeOffset.UtcNow;
				var secondsToAdd = item.ServiceCalibration.TimeInterval.GetNumOfSeconds();
				triggerTime = triggerTime.Value.AddSeconds(secondsToAdd ?? 0);
			}

			return (triggerTargetServiceDate, triggerFirstUseTime, triggerTime);
		}

		private static bool IsCalculationAllowedState(SerializedInstanceStatus? instanceStatus)
		{
			return instanceStatus == SerializedInstanceStatus.New || instanceStatus == SerializedInstanceStatus.Used ||
				   instanceStatus == SerializedInstanceStatus.Refurbished;
		}
	}
}
