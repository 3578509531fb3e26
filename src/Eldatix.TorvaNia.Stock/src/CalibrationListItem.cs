using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Contains item that is to be calibrated with a component in the calibration list.
    /// </summary>
    [Obsolete("Usage of Calibration is obsolete. Utilize ServiceCalibration.Type instead.")]
    public class CalibrationListItem : ServiceListItemBase
    {
        /// <summary>
        /// Link to service list table.
        /// </summary>
        public virtual CalibrationList ServiceList { get; set; }

        /// <summary>
        /// History of calibrations of the list item.
        /// </summary>
        public virtual ICollection<CalibrationListItemHistory> CalibrationListItemHistories { get; set; }
    }
}
