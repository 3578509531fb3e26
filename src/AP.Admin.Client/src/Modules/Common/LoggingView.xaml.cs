/*
 * Hosts the logging settings page. MEF injects a LoggingViewModel into ViewModel, which stores it
 * as the DataContext, and the getter casts it back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for LoggingView.xaml
    /// </summary>
    [Export]
    public partial class LoggingView : UserControl
    {
        [Import]
        public LoggingViewModel ViewModel { get { return (LoggingViewModel)DataContext; } set { DataContext = value; } }

        public LoggingView()
        {
            InitializeComponent();
        }
    }
}
