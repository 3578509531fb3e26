namespace Eldatix.CD.Manager.Gui.Navigation
{
    using System;

    public partial class PopUpWindow : IDisposable
    {
        /// <summary>
        /// Lets go of the content once the dialog has closed, so the view and its view model can be collected.
        /// </summary>
        public void Dispose()
        {
            DataContext = null;
        }
    }
}
