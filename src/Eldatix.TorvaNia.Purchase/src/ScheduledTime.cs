/*
 * Describes when a scheduled script repeats, storing the day set as JSON text and rendering the
 * settings as a compact key='value' string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Purchase
{
    public class ScheduledTime
    {
        public ScriptRepeatTypes? RepeatType { get; set; }
        public DateTimeOffset? DateTime { get; set; }
        /// <summary>
        /// Only this JSON text backs Days; IgnoreDataMember keeps it out of data-contract
        /// serialization, where Days itself appears instead.
        /// </summary>
        [IgnoreDataMember]
        public String DaysInternal { get; set; }
        public ICollection<Days> Days
        {
            // A null DaysInternal maps to a null collection, not an empty one; otherwise the JSON
            // is parsed again on each read.
            get { return DaysInternal == null ? null : DaysInternal.FromJsonString<ICollection<Days>>(); } 
            set { DaysInternal = value != null ? value.ToJsonString() : null; } 
        }
        public int? Hours { get; set; }
        public int? Minutes { get; set; }
        public int? DayInMonth { get; set; }
        public override string ToString()
        {
            string toString = string.Empty;
            string repeatType = "N/A";
            if (RepeatType != null)
                repeatType = ((int)RepeatType).ToString();
            toString += "rt='" + repeatType + "'";

            // A one-off schedule stops after rt and dt; days, dim, h and m are left out of the
            // string.
            if (RepeatType == ScriptRepeatTypes.Once)
            {
                toString += ", dt='" + (DateTime?.ToString("s") ?? "N/A") + "'";
                return toString;
            }

            string days = "N/A";
            if (Days != null)
            {
                // Days are written by ascending numeric value, so the same set yields the same
                // text whatever order it was stored in.
                days = string.Join(",", from d in Days
                                        orderby (int)d
                                        select ((int)d).ToString());
            }
            toString += ", days='" + days + "'";
            toString += ", dim='" + (DayInMonth?.ToString() ?? "N/A") + "'";
            toString += ", h='" + (Hours?.ToString() ?? "N/A") + "'";
            toString += ", m='" + (Minutes?.ToString() ?? "N/A") + "'";
            
            return toString;
        }
    }
}
