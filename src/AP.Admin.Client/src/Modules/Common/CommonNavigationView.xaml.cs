/*
 * Navigation panel for the common section, built as a Grid whose DataContext is the view model MEF
 * supplies through ViewModel. The Shared creation policy makes the container hand out a single
 * instance.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for CommonNavigationView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CommonNavigationView : Grid
    {
        public CommonNavigationView()
        {
            InitializeComponent();
        }

        static CommonNavigationView()
        {
            // Keeps Grid's default style key, so no style keyed on this type has to exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonNavigationView), new FrameworkPropertyMetadata(typeof(Grid)));
        }

        [Import(AllowRecomposition = false)]
        public CommonNavigationViewModel ViewModel { get { return DataContext as CommonNavigationViewModel; } set { DataContext = value; } }
    }
}
