/*
 * Modal themed window that uses its content as the DataContext. A string is shown in the
 * TextContent element and any other content in ElementContent.
 */
using Eldatix.AP.Presentation.Skins;

namespace Eldatix.CD.Manager.Gui.Navigation
{
    /// <summary>
    /// Interaction logic for PopUpWindow.xaml
    /// </summary>
    public partial class PopUpWindow : ThemedWindow
    {
        public PopUpWindow(object content)
        {
            InitializeComponent();
            DataContext = content;

            // For example, ShowPopup with a text message shows the text area, while the privacy
            // policy Grid shows the element area.
            if (content is string)
            {
                TextContent.Visibility = System.Windows.Visibility.Visible;
                ElementContent.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                TextContent.Visibility = System.Windows.Visibility.Collapsed;
                ElementContent.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
