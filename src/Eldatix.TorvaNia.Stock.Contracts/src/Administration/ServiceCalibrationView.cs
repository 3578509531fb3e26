/*
 * Exposes only a Code string for a service calibration entry.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class ServiceCalibrationView
    {
        public String Code { get; set; }
    }
}
