/*
 * Themed window hosting a help browser. NavigateToUri catches every exception thrown by the
 * navigation, so callers never see an error from a bad or null URI.
 */
namespace Eldatix.CD.Admin.Client
{
    using System;

    using Eldatix.AP.Presentation.Skins;

    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : ThemedWindow
    {
        public HelpView()
        {
            this.InitializeComponent();
        }

        public void NavigateToUri(Uri uri)
        {
            try
            {
                HelpBrowser.Navigate(uri);
            }
            catch(Exception)
            {
            }
        }
    }
}
