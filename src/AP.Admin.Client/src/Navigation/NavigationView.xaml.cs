/*
 * Grid-derived navigation view whose static constructor sets the default style key to Grid, so the
 * theme's default Grid style is used for it.
 */
namespace Eldatix.CD.Admin.Client.Navigation
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class NavigationView : Grid
    {
        public NavigationView()
        {
            this.InitializeComponent();
        }

        static NavigationView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(NavigationView), new FrameworkPropertyMetadata(typeof(Grid)));
        }
    }
}
