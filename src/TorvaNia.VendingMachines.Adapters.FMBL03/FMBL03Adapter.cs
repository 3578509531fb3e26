using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.FMBL03
{
    /// <summary>
    /// NORBETRA-L-03 tool locker on a serial port, driven as a SerialDoorLockerAdapterBase.
    /// </summary>
    public class FMBL03Adapter : SerialDoorLockerAdapterBase
    {
        private NORBETRA_L_03.NORBETRA_L_03 _driver;

        protected override string OpenDriver(short comPortNo, string serialNo)
        {
            _driver = new NORBETRA_L_03.NORBETRA_L_03(comPortNo, serialNo);
            return _driver.NowState;
        }

        /// <summary>
        /// Null-conditional, so closing before OpenDriver has run, or after its constructor threw,
        /// does nothing.
        /// </summary>
        protected override void CloseDriver() => _driver?.CloseSerial();
        /// <summary>
        /// These members assume OpenDriver has succeeded; before that, _driver is null and each
        /// throws NullReferenceException.
        /// </summary>
        protected override void MoveToPosition(string positionNo) => _driver.PositionAction(positionNo);
        protected override bool PositionReached => _driver.NowPositionState;
        protected override string DriverState => _driver.NowState;
        protected override void OpenDoor() => _driver.OpenGetToolDoor();
        protected override void StartReadDoor() => _driver.ReadDoor();
        protected override int DoorState => _driver.DoorState;
    }
}
