using System;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Keyboard
{
    /// <summary>
    /// The kiosk keyboard lock: disable mode swallows the system keys, DisableWin also the Windows keys, and the
    /// exit chord is reported through CapturedSpecialKeys.
    /// </summary>
    internal interface IKeyboardCapture
    {
        event EventHandler<CapturedKeysEventArgs> CapturedSpecialKeys;

        bool DisableWin { get; set; }

        void StartDisableMode();

        void StopDisableMode();
    }
}
