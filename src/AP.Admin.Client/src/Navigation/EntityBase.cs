/*
 * Base view model for navigation items, holding an id, description, parent, help id, selection
 * state and child categories. SelectedCommand runs only while the model is not busy. When given a
 * Catalog, it marks the Catalog selected and asks the region manager to navigate the root region
 * to that Catalog's view name; any other parameter is ignored. Root is created lazily unless it is
 * set.
 */
namespace Eldatix.CD.Admin.Client.Navigation
{
    using System.Collections.ObjectModel;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;

    using Eldatix.CD.Admin.Client.ViewModels;

    using Eldatix.AP.Presentation.Help;

    public class EntityBase : ViewModelBase, ISelectable
    {
        bool _isSelected;
        ObservableCollection<EntityBase> _categories;
        private readonly IRegionManager _regionManager;
        private EntityBase _root;

        public int Id { get; set; }
        public string Description { get; set; }
        public EntityBase Parent { get; set; }
        public string HelpId { get; set; }

        public DelegateCommand<ISelectable> SelectedCommand { get; set; }

        public ObservableCollection<EntityBase> Categories
        {
            get { return _categories; }
            protected set
            {
                _categories = value;
                OnPropertyChanged(() => Categories);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        public EntityBase Root
        {
            get
            {
                // The first read creates a Catalog that shares this entity's command and title and
                // copies the base ViewName into Catalog.ViewName; later reads return the same
                // instance, and setting null makes the next read build a new one.
                return _root ?? (_root = new Catalog(_regionManager, EventAggregator, HelpProvider) { SelectedCommand = SelectedCommand, Title = Title, ViewName = ViewName });
            }
            set
            {
                // A change notification is raised only when a different reference is assigned.
                if (value != _root)
                {
                    _root = value;
                    OnPropertyChanged(() => Root);
                }
            }
        }

        public string ViewName { get; set; }

        public EntityBase(IRegionManager regionManager, IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : base(eventAggregator, helpProvider)
        {
            _regionManager = regionManager;
            SelectedCommand = new DelegateCommand<ISelectable>(SelectedExecute, x => IsBusy == false);
        }

        public virtual void SelectedExecute(ISelectable commandParameter)
        {
            // Null and non-Catalog parameters fall through and do nothing.
            var element = commandParameter as Catalog;
            
            if (element != null)
            {
                // Only the new element is marked selected here; the previous selection is not
                // cleared by this method.
                element.IsSelected = true;
                _regionManager.RequestNavigate(RegionNames.RootRegion, element.ViewName);                
            }
        }
    }
}
