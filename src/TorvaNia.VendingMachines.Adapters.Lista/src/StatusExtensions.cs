namespace TorvaNia.VendingMachines.Adapters.Lista
{
    internal static class StatusExtensions
    {
        /// <summary>
        /// Names the System and Unit values after the LEC constants of their own field.
        /// </summary>
        public static string Description(this Status status)
        {
            string system;
            switch (status.System)
            {
                case LEC.OK: system = "OK"; break;
                case LEC.UNIT_COM_ERR: system = "UNIT_COM_ERR"; break;
                case LEC.POWER_DOWN: system = "POWER_DOWN"; break;
                case LEC.EMERGENCY_OPEN: system = "EMERGENCY_OPEN"; break;
                case LEC.REFILL_MODE: system = "REFILL_MODE"; break;
                case LEC.BUTTON_FAIL: system = "BUTTON_FAIL"; break;
                case LEC.MAGNET_VOLTAGE_FAIL: system = "MAGNET_VOLTAGE_FAIL"; break;
                case LEC.EEPROM_FAIL: system = "EEPROM_FAIL"; break;
                default: system = status.System.ToString(); break;
            }

            string unit;
            switch (status.Unit)
            {
                case LEC.LOCKED: unit = "LOCKED"; break;
                case LEC.UNLOCKED: unit = "UNLOCKED"; break;
                case LEC.OPENED: unit = "OPENED"; break;
                case LEC.INTRUSION: unit = "INTRUSION"; break;
                case LEC.FAIL: unit = "FAIL"; break;
                default: unit = status.Unit.ToString(); break;
            }

            return $"Status: System={system}, Pending={status.Pending}, Unit={unit}";
        }
    }
}
