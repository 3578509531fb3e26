namespace TorvaNia.VendingMachines.ApexApi
{
    /// <summary>
    /// Apex robotic vending cabinet (AdapterType.ApexRobotic).
    /// </summary>
    public sealed class ApexRoboticAdapter : ApexAdapter
    {
    }

    /// <summary>
    /// Apex non-robotic cabinet (AdapterType.ApexNonRobotic).
    /// </summary>
    public sealed class ApexNonRoboticAdapter : ApexAdapter
    {
    }

    /// <summary>
    /// Apex non-robotic cabinet with torque control (AdapterType.ApexNonRoboticWithTorque).
    /// </summary>
    public sealed class ApexNonRoboticWithTorqueAdapter : ApexAdapter
    {
    }
}
