using System;

namespace Eldatix.CD.Module.KeyboardScanner
{
    /// <summary>
    /// The modifier keys the low-level keyboard hook tracks as held, one flag each.
    /// </summary>
    [Flags]
    public enum PressedKey
    {
        None = 0,
        LControl = 1,
        RControl = 2,
        LMenu = 4,
        RMenu = 8,
        LShift = 16,
        LWin = 32,
        RWin = 64
    }
}
