using System.Windows;
using System.Windows.Documents;
using Eldatix.AP.Presentation.Skins;
using System.Diagnostics;
using System.Windows.Media.Effects;

namespace Eldatix.CD.Installer.Bootstrapper.Views
{
    /// <summary>
    /// Represents the window displaying the logic for the application.
    /// </summary>
    public partial class MainView : ThemedWindow
    {

        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the hyperlink's target URI through Process.Start, so the shell's default handler
        /// for that scheme opens it.
        /// </summary>
        private void RichTextBox_HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }
    }
}
