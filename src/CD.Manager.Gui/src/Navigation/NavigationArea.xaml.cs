/*
 * MEF-exported control that NavigationService imports and uses as the host for page swaps in its
 * swipeWrapper.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Eldatix.CD.Manager.Gui.Navigation
{
    /// <summary>
    /// Interaction logic for NavigationArea.xaml
    /// </summary>
    [Export]
    public partial class NavigationArea : UserControl
    {
        public NavigationArea()
        {
            InitializeComponent();
        }
    }
}
