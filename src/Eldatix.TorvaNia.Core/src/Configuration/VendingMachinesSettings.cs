using System.Diagnostics.Contracts;
using System.Linq;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Vending machine settings.
    /// </summary>
    public class VendingMachinesSettings : Settings<VendingMachinesSettings>
    {
        /// <summary>
        /// Holder used only for Get. The values exposed through Instance are bound from the
        /// "VendingMachinesSettings" section.
        /// </summary>
        private static VendingMachinesSettings _settings = new VendingMachinesSettings();

        /// <summary>
        /// Gets instance.
        /// </summary>
        /// <value></value>
        public static VendingMachinesSettings Instance => _settings.Get();

        /// <summary>
        /// These initializers stay in effect for any key absent from the section, and for all keys
        /// when the file is missing, because binding only sets keys that are present.
        /// </summary>
        public int EmulatorWaitLocationUnlockedTimeout { get; set; } = 2000;

        public int EmulatorWaitLocationOpenedTimeout { get; set; } = 1000;

        public int EmulatorWaitLocationClosedTimeout { get; set; } = 5000;

        public int EmulatorWaitGroupLocationClosedTimeout { get; set; } = 15000;

        public int EmulatorWaitItemDispenseInProgressTimeout { get; set; } = 2000;

        public int EmulatorWaitItemDispenseCompletedTimeout { get; set; } = 5000;

        public int EmulatorWaitDispenseFinishedTimeout { get; set; } = 4000;

        public int EmulatorWaitFinishTimeout { get; set; } = 15000;

        public VendingMachinesSettings() : base("VendingMachinesSettings")
        {
        }
        
        /// <summary>
        /// Whether emulator is enabled in this environment.
        /// </summary>
        /// <value></value>
        public bool IsEmulatorEnabled { get; set; }

        public string RescanConfigurationFile { get; set; }

        /// <summary>
        /// Null when its subsection is absent, so callers must check for null before use.
        /// </summary>
        public MphAvc100Settings MphAvc100 { get; set; }

        public ListaSettings Lista { get; set; }

        /// <summary>
        /// Produces a one-line summary of the emulator wait values.
        /// </summary>
        public override string ToString()
        {
            return $"VMSettings(LocationUnlockedTimeout={EmulatorWaitLocationUnlockedTimeout}, LocationClosedTimeout={EmulatorWaitLocationClosedTimeout}, " +
                $"ItemDispenseInProgressTimeout={EmulatorWaitItemDispenseInProgressTimeout}, ItemDispenseCompletedTimeout={EmulatorWaitItemDispenseCompletedTimeout}, " +
                $"DispenseFinishedTimeout={EmulatorWaitDispenseFinishedTimeout}, GroupLocationClosedTimeout={EmulatorWaitGroupLocationClosedTimeout}, " +
                $"EmulatorWaitFinishTimeout={EmulatorWaitFinishTimeout}";
        }

        /// <summary>
        /// Scheme stays null unless configured, which per its summary makes the connection follow
        /// the caller's scheme.
        /// </summary>
        public sealed class MphAvc100Settings
        {
            /// <summary>
            /// The scheme for connecting to Envent backend API.
            /// When it's null, the scheme will follow the caller's scheme. For example, it's http scheme currently.
            /// </summary>
            public string Scheme { get; set; }
        }

        /// <summary>
        /// Both flags are false unless configured.
        /// </summary>
        public sealed class ListaSettings
        {
            /// <summary>
            /// Whether to allow killing the kernel and modules process from Cloud.
            /// Using API http://hostname/api/TerminalAdmin/module/8148/UNATInteroperation/killKernel
            /// </summary>
            public bool AllowModuleKill { get; set; }

            /// <summary>
            /// Whether to use remote handler for the UNAT operations on Lista cabinets, like pick (ask) and lock (reject).
            /// When it's true, the dispenser will call Cloud API instead of directly invoking UNAT interfaces.
            /// </summary>
            public bool UseRemoteHandler { get; set; }
        }
    }
}
