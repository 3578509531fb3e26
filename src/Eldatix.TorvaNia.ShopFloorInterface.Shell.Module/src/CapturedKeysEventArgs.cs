/*
 * Carries a key combination caught by the keyboard hook: the modifier flags held and the key
 * pressed.
 */
using System;
using System.Windows.Forms;
using Eldatix.CD.Module.KeyboardScanner;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell
{
    internal class CapturedKeysEventArgs : EventArgs
    {
        public PressedKey ControlKey { get; set; }
        public Keys Key { get; set; }
    }
}
