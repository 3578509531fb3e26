using System;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Item's calibration history.
    /// </summary>
    [Obsolete("Usage of Calibration is obsolete. Utilize ServiceCalibration.Type instead.")]
    public class CalibrationListItemHistory : ServiceListItemHistoryBase
    {
        /// <summary>
        /// Link to the calibration list item.
        /// </summary>
        public virtual CalibrationListItem CalibrationListItem { get; set; }
    }
}
