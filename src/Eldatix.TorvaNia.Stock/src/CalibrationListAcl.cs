namespace Eldatix.TorvaNia.Stock
{
    using System;

    using Eldatix.TorvaNia.Domain.Model.AccessControl;

    using AclType = Eldatix.TorvaNia.Domain.Model.Lookups.AclType;

    /// <summary>
    /// Contains access rights for user or user group for the service list.
    /// </summary>
    [Obsolete("Usage of Calibration is obsolete. Utilize ServiceCalibration.Type instead.")]
    public class CalibrationListAcl : Acl
    {
        /// <summary>
        /// Calibration list ID (public).
        /// </summary>
        public string CalibrationListId { get; set; }

        /// <summary>
        /// Calibration list internal ID (private).
        /// </summary>
        public int InternalCalibrationListId { get; set; }

        /// <summary>
        /// Associated calibration list.
        /// </summary>
        public virtual CalibrationList CalibrationList { get; set; }

        /// <summary>
        /// EntityId is the public list ID, not InternalCalibrationListId, and it stays null until
        /// CalibrationListId is set, even if CalibrationList is assigned.
        /// </summary>
        public override string EntityId => CalibrationListId;
    }
}
