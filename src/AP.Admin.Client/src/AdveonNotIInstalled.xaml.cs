/*
 * Window that the bootstrapper shows as the shell when the install root is empty; MEF injects its
 * view model, and the ViewModel property stores it as the data context.
 */
namespace Eldatix.CD.Admin.Client
{
    using System.ComponentModel.Composition;

    using Eldatix.AP.Presentation.Skins;
    using Eldatix.CD.Admin.Client.ViewModels;

    [Export]
    public partial class AdveonNotIInstalled : ThemedWindow
    {
        [Import]
        public AdveonNotInstalledViewModel ViewModel
        {
            get { return (AdveonNotInstalledViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public AdveonNotIInstalled()
        {
            this.InitializeComponent();
        }
    }
}
