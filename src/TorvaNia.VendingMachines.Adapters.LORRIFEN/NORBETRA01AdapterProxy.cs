using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.LORRIFEN
{
    /// <summary>
    /// NORBETRA-L-01 (LORRIFEN) lift locker on a serial port, driven as a SerialDoorLockerAdapterBase.
    /// </summary>
    public class NORBETRA01AdapterProxy : SerialDoorLockerAdapterBase
    {
        private global::LORRIFEN.LORRIFEN _driver;

        protected override string OpenDriver(short comPortNo, string serialNo)
        {
            _driver = new global::LORRIFEN.LORRIFEN(comPortNo, serialNo);
            return _driver.NowState;
        }

        /// <summary>
        /// Does nothing when no driver was created, for example when its constructor threw in
        /// OpenDriver.
        /// </summary>
        protected override void CloseDriver() => _driver?.CloseSerial();
        /// <summary>
        /// Every member below needs a driver from OpenDriver; called earlier, they throw
        /// NullReferenceException.
        /// </summary>
        protected override void MoveToPosition(string positionNo) => _driver.PositionAction(positionNo);
        protected override bool PositionReached => _driver.NowPositionState;
        protected override string DriverState => _driver.NowState;
        protected override void OpenDoor() => _driver.OpenDoor();
        protected override void StartReadDoor() => _driver.ReadDoor();
        protected override int DoorState => _driver.DoorState;
    }
}
