/*
 * Event data telling whether the motor should be locked.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    class MotorLockArgs: EventArgs
    {
        public bool ShouldLockMotor { get; set; }
    }
}
