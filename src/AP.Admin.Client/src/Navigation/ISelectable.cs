/*
 * Contract for items that track their selection and expose a command taking a selectable item.
 */
using Microsoft.Practices.Prism.Commands;

namespace Eldatix.CD.Admin.Client.Navigation
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }

        DelegateCommand<ISelectable> SelectedCommand { get; set; }
    }
}
