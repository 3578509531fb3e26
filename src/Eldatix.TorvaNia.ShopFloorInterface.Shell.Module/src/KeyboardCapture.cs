/*
 * Installs a global low-level keyboard hook that tracks Ctrl, Alt, left Shift and Win as bit
 * flags, and decides for each key-down whether to pass it down the chain, let it through directly
 * or swallow it. StartDisableMode installs the hook once and turns blocking on. StopDisableMode
 * only turns blocking off, so tracking, the Enter handling and the special-key event keep working.
 * While blocking, most keys pressed with a tracked Ctrl or Alt, Win combinations, the Win keys (if
 * DisableWin) and a fixed list of system and function keys are swallowed. A few Ctrl+Alt
 * combinations are allowed, and left Ctrl+Alt+Shift+Q raises CapturedSpecialKeys.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Eldatix.CD.Module.KeyboardScanner;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Keyboard;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Native;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell
{
    internal class KeyboardCapture : IKeyboardCapture
    {
        /// <summary>
        /// Only the two key-up messages are tested; every other message, including WM_SYSKEYDOWN,
        /// takes the key-down path.
        /// </summary>
        private const UInt32 WM_KEYDOWN = 0x0100;
        private const UInt32 WM_KEYUP = 0x0101;
        private const UInt32 WM_SYSKEYDOWN = 0x0104;
        private const UInt32 WM_SYSKEYUP = 0x0105;


        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int id, LowLevelKeyboardProc callback, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wp, IntPtr lp);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(String name);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern short GetAsyncKeyState(Keys key);

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Kept in a field so the delegate stays reachable while native code holds a pointer to it;
        /// a collected delegate would fault when the hook fires.
        /// </summary>
        private LowLevelKeyboardProc objKeyboardProcess;
        /// <summary>
        /// Field order mirrors the native KBDLLHOOKSTRUCT so Marshal.PtrToStructure can read
        /// lParam; the virtual-key code lands directly in key as a Keys value.
        /// </summary>
        private struct KBDLLHOOKSTRUCT
        {
            public Keys key;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr extra;
        }

        /// <summary>
        /// Hook handle passed back to every CallNextHookEx; it stays zero until StartDisableMode
        /// first runs.
        /// </summary>
        private IntPtr windowHook = IntPtr.Zero;

        /// <summary>
        /// Every branch that swallows a key requires this flag; when it is off, keys are only
        /// tracked or passed on.
        /// </summary>
        private bool _isDisableMode;

        public event EventHandler<CapturedKeysEventArgs> CapturedSpecialKeys;

        /// <summary>
        /// Bit set of the modifiers the hook treats as held. The Is...Pressed properties each read
        /// or flip one bit, and only left Shift is tracked among the Shift keys.
        /// </summary>
        private PressedKey pressedKeys;

        public KeyboardCapture()
        {
            // Win keys are blocked by default once disable mode is on.
            DisableWin = true;
        }

        private void OnCaptureSpecialKeys(PressedKey controlKey, Keys keys)
        {
            var e = new CapturedKeysEventArgs { ControlKey = controlKey, Key = keys };
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot cause a null invocation.
            EventHandler<CapturedKeysEventArgs> handler = CapturedSpecialKeys;
            if (handler != null) handler(this, e);
        }

        public bool DisableWin { get; set; }

        private bool IsLMenuPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.LMenu); }
            // Sets or clears only the LMenu bit; for example, LControl|LMenu set to false becomes
            // LControl. The other six properties work the same way on their own bits.
            set { pressedKeys = value ? pressedKeys | PressedKey.LMenu : pressedKeys & (~PressedKey.LMenu); }
        }
        private bool IsLControlPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.LControl); }
            set { pressedKeys = value ? pressedKeys | PressedKey.LControl : pressedKeys & (~PressedKey.LControl); }
        }
        private bool IsRControlPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.RControl); }
            set { pressedKeys = value ? pressedKeys | PressedKey.RControl : pressedKeys & (~PressedKey.RControl); }
        }

        private bool IsRMenuPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.RMenu); }
            set { pressedKeys = value ? pressedKeys | PressedKey.RMenu : pressedKeys & (~PressedKey.RMenu); }
        }

        private bool IsRWinPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.RWin); }
            set { pressedKeys = value ? pressedKeys | PressedKey.RWin : pressedKeys & (~PressedKey.RWin); }
        }

        private bool IsLWinPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.LWin); }
            set { pressedKeys = value ? pressedKeys | PressedKey.LWin : pressedKeys & (~PressedKey.LWin); }
        }

        private bool IsLShiftPressed
        {
            get { return pressedKeys.HasFlag(PressedKey.LShift); }
            set { pressedKeys = value ? pressedKeys | PressedKey.LShift : pressedKeys & (~PressedKey.LShift); }
        }

        private IntPtr CaptureKey(int nCode, IntPtr wp, IntPtr lp)
        {
            // Negative codes must go to the next hook untouched.
            if (nCode < 0)
            {
                return CallNextHookEx(windowHook, nCode, wp, lp);
            }

            var objKeyInfo = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lp, typeof(KBDLLHOOKSTRUCT));

            // Key up
            if (wp == (IntPtr)WM_KEYUP || wp == (IntPtr)WM_SYSKEYUP)
            {
                // A modifier flag is cleared on release only if it was set. Win flags are not
                // cleared here but in the finally block below, which key-ups never reach because
                // they return before the try.
                if (objKeyInfo.key == Keys.LControlKey && IsLControlPressed)
                {
                    ShellEventSource.Log.HandlingKeyUp(objKeyInfo.key.ToString());
                    IsLControlPressed = false;
                }
                // Every key-up goes on to the next hook, whether or not it cleared a flag.
                if (objKeyInfo.key == Keys.RControlKey && IsRControlPressed)
                {
                    ShellEventSource.Log.HandlingKeyUp(objKeyInfo.key.ToString());
                    IsRControlPressed = false;
                }
                else if (objKeyInfo.key == Keys.LMenu && IsLMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyUp(objKeyInfo.key.ToString());
                    IsLMenuPressed = false;
                }
                else if (objKeyInfo.key == Keys.RMenu && IsRMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyUp(objKeyInfo.key.ToString());
                    IsRMenuPressed = false;
                }
                else if (objKeyInfo.key == Keys.LShiftKey && IsLShiftPressed)
                {
                    ShellEventSource.Log.HandlingKeyUp(objKeyInfo.key.ToString());
                    IsLShiftPressed = false;
                }

                return CallNextHookEx(windowHook, nCode, wp, lp);
            }

            // Key down
            try
            {
                // Fires in and out of disable mode, and execution continues: Q then matches no
                // modifier branch and is let through by the Ctrl+Alt+Shift+Q branch below.
                if (IsLControlPressed && IsLMenuPressed && IsLShiftPressed && objKeyInfo.key == Keys.Q)
                {
                    OnCaptureSpecialKeys(
                        PressedKey.LMenu | PressedKey.LControl | PressedKey.LShift,
                        objKeyInfo.key);
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                }
                // Left Shift is always recorded and let through before any blocking check, so
                // Shift alone is never swallowed.
                if (objKeyInfo.key == Keys.LShiftKey)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    IsLShiftPressed = true;
                    return (IntPtr)0;
                }
                // Enter without Alt or left Ctrl ends the on-screen keyboard and still reaches the
                // focused window, in and out of disable mode.
                if (objKeyInfo.key == Keys.Return && !IsLMenuPressed && !IsRMenuPressed && !IsLControlPressed)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    ShellEventSource.Log.ExitingOnscreenKeyboard();
                    EnvironmentHelper.ExitOnScreenKeyboard();
                    return (IntPtr)0;
                }
                // With Alt or left Ctrl held, Escape skips this branch and falls to the later
                // modifier checks instead.
                if (_isDisableMode && objKeyInfo.key == Keys.Escape && !IsLMenuPressed && !IsRMenuPressed && !IsLControlPressed)
                {
                    ShellEventSource.Log.IgnoringKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    ShellEventSource.Log.ExitingOnscreenKeyboard();
                    EnvironmentHelper.HideOnScreenKeyboard();
                    return (IntPtr)1;
                }
                // A Ctrl press is tracked only while no Alt is tracked, and an Alt press only
                // while a Ctrl is. Ctrl then Alt sets both flags and passes both keys. Alt alone
                // is never tracked and, in disable mode, is swallowed by the key list at the end.
                if (objKeyInfo.key == Keys.LControlKey && !IsLMenuPressed && !IsRMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    IsLControlPressed = true;
                    return (IntPtr)0;
                }
                if (objKeyInfo.key == Keys.RControlKey && !IsLMenuPressed && !IsRMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    IsRControlPressed = true;
                    return (IntPtr)0;
                }
                if (objKeyInfo.key == Keys.LMenu &&
                    (IsLControlPressed || IsRControlPressed) && !IsRMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    IsLMenuPressed = true;
                    return (IntPtr)0;
                }
                if (objKeyInfo.key == Keys.RMenu &&
                    (IsLControlPressed || IsRControlPressed) && !IsLMenuPressed)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    IsRMenuPressed = true;
                    return (IntPtr)0;
                }
                if (IsLControlPressed && IsLShiftPressed && (IsRMenuPressed || IsLMenuPressed) &&
                    objKeyInfo.key == Keys.Q)
                { // Session closer, allow
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)0;
                }
                // An Alt flag is only set after a Ctrl, so in practice this admits Ctrl+Alt+2. The
                // Alt flag stays set if Ctrl is released first, and Alt+2 is then still allowed.
                if ((IsLMenuPressed || IsRMenuPressed) && objKeyInfo.key == Keys.D2)
                { // Session closer, allow
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)0;
                }
                if (IsLControlPressed && (IsRMenuPressed || IsLMenuPressed) && !IsLShiftPressed &&
                    objKeyInfo.key == Keys.Q)
                { // Session closer, allow
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)0;
                }
                // With all four flags cleared, Delete and later keys are no longer seen as
                // Ctrl/Alt combinations while those keys stay held. Delete then passes to the next
                // hook, unless a Win flag is set in disable mode.
                if ((IsLControlPressed || IsRControlPressed) && (IsLMenuPressed || IsRMenuPressed) &&
                    objKeyInfo.key == Keys.Delete)
                { // SEQ, reset keys and let the system deal with it.
                    IsLControlPressed = IsRControlPressed = IsLMenuPressed = IsRMenuPressed = false;
                }
                // Any other key pressed with a tracked Ctrl or a tracked Alt is swallowed.
                if (_isDisableMode && (IsLControlPressed || IsRControlPressed || IsRMenuPressed || IsLMenuPressed))
                {
                    // For example, Ctrl+C or Ctrl+Alt+Tab is dropped here; right Shift is not
                    // tracked and does not count.
                    ShellEventSource.Log.IgnoringKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)1;
                }
                // Win flags are set before the blocking test, and the finally block clears each
                // one on the next key-down of any other key. Example with DisableWin off in
                // disable mode: LWin passes and keeps its flag; a following E is then swallowed
                // below, and the LWin flag is cleared afterwards.
                if (objKeyInfo.key == Keys.LWin)
                {
                    pressedKeys = pressedKeys | PressedKey.LWin;
                }
                if (objKeyInfo.key == Keys.RWin)
                {
                    pressedKeys = pressedKeys | PressedKey.RWin;
                }
                if (DisableWin && _isDisableMode && (objKeyInfo.key == Keys.RWin || objKeyInfo.key == Keys.LWin))
                {
                    // The logged state leaves out the Win bits just set for this press.
                    ShellEventSource.Log.IgnoringKeyDown(objKeyInfo.key.ToString(), pressedKeys & ~(PressedKey.LWin | PressedKey.RWin));
                    return (IntPtr)1;
                }
                else if (objKeyInfo.key == Keys.RWin || objKeyInfo.key == Keys.LWin)
                {
                    ShellEventSource.Log.HandlingKeyDown(objKeyInfo.key.ToString(), pressedKeys & ~(PressedKey.LWin | PressedKey.RWin));
                    return (IntPtr)0;
                }
                if (_isDisableMode && objKeyInfo.key != Keys.LWin && objKeyInfo.key != Keys.RWin && (IsRWinPressed || IsLWinPressed))
                {
                    ShellEventSource.Log.IgnoringKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)1;
                }
                // Keys swallowed in disable mode even without a tracked modifier, such as Alt
                // alone, the context-menu key and F1 to F12.
                if (_isDisableMode && (
                    objKeyInfo.key == Keys.RWin ||
                    objKeyInfo.key == Keys.RControlKey ||
                    objKeyInfo.key == Keys.Alt ||
                    objKeyInfo.key == Keys.Escape ||
                    objKeyInfo.key == Keys.Menu ||
                    objKeyInfo.key == Keys.RMenu ||
                    objKeyInfo.key == Keys.LMenu ||
                    objKeyInfo.key == Keys.Apps ||
                    objKeyInfo.key == Keys.Help ||
                    objKeyInfo.key == Keys.F1 ||
                    objKeyInfo.key == Keys.F1 ||
                    objKeyInfo.key == Keys.F2 ||
                    objKeyInfo.key == Keys.F3 ||
                    objKeyInfo.key == Keys.F4 ||
                    objKeyInfo.key == Keys.F5 ||
                    objKeyInfo.key == Keys.F6 ||
                    objKeyInfo.key == Keys.F7 ||
                    objKeyInfo.key == Keys.F8 ||
                    objKeyInfo.key == Keys.F9 ||
                    objKeyInfo.key == Keys.F10 ||
                    objKeyInfo.key == Keys.F11 ||
                    objKeyInfo.key == Keys.F12
                ))
                {
                    ShellEventSource.Log.IgnoringKeyDown(objKeyInfo.key.ToString(), pressedKeys);
                    return (IntPtr)1;
                }

                // Any key not decided above goes down the hook chain unchanged.
                return CallNextHookEx(windowHook, nCode, wp, lp);
            }
            finally
            {
                // This runs after every key-down decision, including each early return.
                if (objKeyInfo.key != Keys.LWin && IsLWinPressed)
                {
                    IsLWinPressed = false;
                }
                if (objKeyInfo.key != Keys.RWin && IsRWinPressed)
                {
                    IsRWinPressed = false;
                }
            }
        }

        public void StartDisableMode()
        {
            // The hook is installed only on the first call. Later calls just re-enable blocking,
            // and the hook stays in place after StopDisableMode.
            if (objKeyboardProcess == null)
            {
                var objCurrentModule = Process.GetCurrentProcess().MainModule;
                objKeyboardProcess = new LowLevelKeyboardProc(CaptureKey);
                // Id 13 is the low-level keyboard hook, and thread id 0 makes it global. Its
                // callback runs on the thread that calls this method, so that thread needs a
                // message loop.
                windowHook = SetWindowsHookEx(13, objKeyboardProcess, GetModuleHandle(objCurrentModule.ModuleName), 0);
            }

            _isDisableMode = true;
        }

        public void StopDisableMode()
        {
            // Hook callbacks still run after this call; only the swallowing branches turn off.
            _isDisableMode = false;
        }
    }
}
