/*
 * Code-behind for the port range view; it only loads its XAML and sets no DataContext itself.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for PortRangeView.xaml
    /// </summary>
    [Export]
    public partial class PortRangeView : UserControl
    {
        public PortRangeView()
        {
            InitializeComponent();
        }
    }

    
}
