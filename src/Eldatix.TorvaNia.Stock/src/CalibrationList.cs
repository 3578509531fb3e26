using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Contains information about items that are to be manually calibrated as part of in-house maintenance procedures.
    /// </summary>
    [Obsolete("Usage of Calibration is obsolete. Utilize ServiceCalibration.Type instead.")]
    public class CalibrationList : ServiceListBase, IAuthorizedEntity<CalibrationListAcl>
    {
        /// <summary>
        /// List's items.
        /// </summary>
        public virtual ICollection<CalibrationListItem> Items { get; set; }

        /// <summary>
        /// Access control for this service list.
        /// </summary>
        public virtual ICollection<CalibrationListAcl> Acl { get; set; }
    }
}
