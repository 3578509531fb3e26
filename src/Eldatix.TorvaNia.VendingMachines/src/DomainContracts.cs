namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Defines the log record type
    /// </summary>
    public enum LogRecType
    {
        Error = 0,
        Warning,
        Info
    }

    /// <summary>
    /// Defines the motor state
    /// </summary>
    public enum MotorState
    {
        /// <summary>
        /// No member is zero, so default(MotorState) has no name.
        /// </summary>
        Starting = 1,
        Stopped = 2,
        Origin = 3,
        Error = 4
    }

    /// <summary>
    /// Defines the deviceing machine panel doors states
    /// </summary>
    public enum DoorState
    {
        NoInfo = 0,
        Opened = 1,
        /// <summary>
        /// Closed takes the next value, 2.
        /// </summary>
        Closed
    }

    public enum DeviceType
    {
        /// <summary>
        /// The default for an unset DeviceType in requests and settings.
        /// </summary>
        Undefined = 0,
        LocationControlled = 1,
        /// <summary>
        /// Device doesn't require any control, everything is static
        /// </summary>
        OpenStorageDevice = 2,
        /// <summary>
        /// Device is coil type everything is still static
        /// </summary>
        LocationControlledCoil = 3,
        Coil,
        Robot
    }
}
