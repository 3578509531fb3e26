using System.Windows;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// Only forwards to the base. The window opens through StartupUri in App.xaml.
        /// </summary>
        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
        }
    }
}
