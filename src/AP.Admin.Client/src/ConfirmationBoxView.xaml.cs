/*
 * Themed yes/no dialog; clicking Yes sets DialogResult to true, which closes a dialog opened with
 * ShowDialog and makes ShowDialog return true.
 */
namespace Eldatix.CD.Admin.Client
{
    using System.Windows;

    using Eldatix.AP.Presentation.Skins;

    public partial class ConfirmationBoxView : ThemedWindow
    {
        public ConfirmationBoxView()
        {
            this.InitializeComponent();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
