// Stand-in for Prism 5 (Microsoft.Practices.Prism.Regions), not the real library.
namespace Microsoft.Practices.Prism.Regions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public interface IRegion
    {
        string Name { get; set; }

        ObservableCollection<object> Views { get; }

        ObservableCollection<object> ActiveViews { get; }

        void Add(object view);

        void Activate(object view);
    }

    /// <summary>A region whose views are shown one at a time.</summary>
    public class Region : IRegion
    {
        public string Name { get; set; }

        public ObservableCollection<object> Views { get; } = new ObservableCollection<object>();

        public ObservableCollection<object> ActiveViews { get; } = new ObservableCollection<object>();

        public virtual void Add(object view)
        {
            // Adding the same view twice is accepted here. Prism's Region throws
            // InvalidOperationException for a view it already holds.
            Views.Add(view);
        }

        public virtual void Activate(object view)
        {
            // Prism's Region leaves other views active. This stub drops them, as Prism's
            // SingleActiveRegion does.
            foreach (var active in ActiveViews.Where(v => v != view).ToList())
            {
                ActiveViews.Remove(active);
            }

            if (!ActiveViews.Contains(view))
            {
                ActiveViews.Add(view);
            }
        }
    }

    /// <summary>A region in which every added view is active.</summary>
    public class AllActiveRegion : Region
    {
        public override void Add(object view)
        {
            base.Add(view);
            ActiveViews.Add(view);
        }

        public override void Activate(object view)
        {
        }
    }

    public interface IRegionBehaviorFactory
    {
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Shows the region's active view as the control's content.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            // There is no check that Content is empty and unbound. Prism's adapter throws
            // InvalidOperationException in that case.
            region.ActiveViews.CollectionChanged += (sender, args) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion()
        {
            return new Region();
        }
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            // A second mapping for the same type throws ArgumentException from the dictionary.
            // Prism throws InvalidOperationException there.
            _mappings.Add(controlType, adapter);
        }

        /// <summary>Finds the adapter of the control's type or of its nearest base type.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (_mappings.TryGetValue(type, out adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException("No region adapter is registered for " + controlType.FullName);
        }
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }

        void RequestNavigate(string regionName, string source);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Regions are created when an element with a RegionName is loaded inside a tree whose root carries this
    /// manager (SetRegionManager). Views are created from the MEF container.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private readonly Dictionary<string, List<Type>> _registeredViews = new Dictionary<string, List<Type>>();
        private readonly CompositionContainer _container;
        private readonly RegionAdapterMappings _mappings;

        public RegionManager(CompositionContainer container, RegionAdapterMappings mappings)
        {
            _container = container;
            _mappings = mappings;
        }

        public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject element, IRegionManager value)
        {
            element.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject element)
        {
            return (IRegionManager)element.GetValue(RegionManagerProperty);
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (sender, args) =>
            {
                frameworkElement.Loaded -= loaded;
                (GetRegionManager(frameworkElement) as RegionManager)?.CreateRegion(frameworkElement, (string)e.NewValue);
            };
            frameworkElement.Loaded += loaded;
        }

        private void CreateRegion(DependencyObject target, string regionName)
        {
            var region = _mappings.GetMapping(target.GetType()).Initialize(target, regionName);
            Regions[regionName] = region;
            List<Type> viewTypes;
            if (_registeredViews.TryGetValue(regionName, out viewTypes))
            {
                foreach (var viewType in viewTypes)
                {
                    region.Add(GetView(viewType.FullName));
                }
            }
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            List<Type> viewTypes;
            if (!_registeredViews.TryGetValue(regionName, out viewTypes))
            {
                _registeredViews[regionName] = viewTypes = new List<Type>();
            }

            viewTypes.Add(viewType);
            IRegion region;
            if (Regions.TryGetValue(regionName, out region))
            {
                region.Add(GetView(viewType.FullName));
            }

            return this;
        }

        /// <summary>
        /// Shows the view named by source (its type name) in the region: a view already in the region is reused,
        /// else one is created from the container. The view, or its DataContext, is told through INavigationAware.
        /// </summary>
        public void RequestNavigate(string regionName, string source)
        {
            IRegion region;
            if (!Regions.TryGetValue(regionName, out region))
            {
                throw new InvalidOperationException("The region " + regionName + " does not exist.");
            }

            var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute));
            var view = region.Views.FirstOrDefault(v => v.GetType().Name == source && (GetNavigationAware(v)?.IsNavigationTarget(context) ?? true));
            if (view == null)
            {
                var contract = _container.Catalog.Parts.SelectMany(p => p.ExportDefinitions)
                    .Select(d => d.ContractName)
                    .FirstOrDefault(c => c == source || c.EndsWith("." + source, StringComparison.Ordinal));
                if (contract == null)
                {
                    throw new InvalidOperationException("No view named " + source + " is exported.");
                }

                view = GetView(contract);
                region.Add(view);
            }

            foreach (var active in region.ActiveViews.Where(v => v != view).ToList())
            {
                GetNavigationAware(active)?.OnNavigatedFrom(context);
            }

            region.Activate(view);
            GetNavigationAware(view)?.OnNavigatedTo(context);
        }

        private static INavigationAware GetNavigationAware(object view)
        {
            return view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;
        }

        private object GetView(string contractName)
        {
            var import = new ContractBasedImportDefinition(contractName, null, null, ImportCardinality.ExactlyOne, false, false, System.ComponentModel.Composition.CreationPolicy.Any);
            return _container.GetExports(import).Single().Value;
        }
    }
}
