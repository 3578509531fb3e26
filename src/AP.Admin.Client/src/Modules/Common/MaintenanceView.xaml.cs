/*
 * Hosts the maintenance page. MEF injects a MaintenanceViewModel into ViewModel, which is kept as
 * the DataContext and cast back when read.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for MaintenanceView.xaml
    /// </summary>
    [Export]
    public partial class MaintenanceView : UserControl
    {
        [Import]
        public MaintenanceViewModel ViewModel { get { return (MaintenanceViewModel)DataContext; } set { DataContext = value; } }

        public MaintenanceView()
        {
            InitializeComponent();
        }
    }
}
