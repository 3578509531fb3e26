/*
 * Describes a repeating schedule by its repeat type, date, days, hours, minutes, day in month, and
 * start and end dates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class Scheduler
	{
        #region Properties

        public SchedulerRepeatTypes RepeatType { get; set; }

        public DateTimeOffset? DateTime { get; set; }

        /// <summary>
        /// Holds Days as a JSON string. IgnoreDataMember keeps this raw form out of serialized
        /// output, and Days is serialized in its place.
        /// </summary>
        [IgnoreDataMember]
        public string DaysInternal { get; set; }

        /// <summary>
        /// Days is computed from DaysInternal on every get, and set writes the whole collection
        /// back as JSON. Adding to a returned collection changes nothing; only assigning Days
        /// stores a change. Null maps to null in both directions.
        /// </summary>
        public ICollection<Days> Days
        {
            get
            {
                var daysInternal = DaysInternal;

                return daysInternal == null
                    ? null
                    : daysInternal.FromJsonString<ICollection<Days>>();
            }

            set
            {
                DaysInternal = value == null ? null : value.ToJsonString();
            }
        }

        public int? Hours { get; set; }

        public int? Minutes { get; set; }

        public int? DayInMonth { get; set; }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        #endregion Properties
    }
}
