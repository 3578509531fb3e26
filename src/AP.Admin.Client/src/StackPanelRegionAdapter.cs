/*
 * Prism region adapter that lets a StackPanel host a region by copying views added to or removed
 * from the region into the panel's children. Its regions are AllActiveRegion instances, so every
 * added view counts as active. The bootstrapper resolves the adapter from MEF and maps StackPanel
 * to it.
 */
namespace Eldatix.CD.Admin.Client
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Practices.Prism.Regions;

    [Export]
    public class StackPanelRegionAdapter : RegionAdapterBase<StackPanel>
    {
        [ImportingConstructor]
        public StackPanelRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, StackPanel regionTarget)
        {
            region.Views.CollectionChanged += (sender, args) =>
                {
                    // Only Add and Remove are handled; Replace, Move and Reset leave the panel
                    // unchanged, and views that are not FrameworkElements are skipped.
                    if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                    {
                        foreach (FrameworkElement view in args.NewItems.OfType<FrameworkElement>())
                        {
                            regionTarget.Children.Add(view);
                        }
                    }
                    else if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    {
                        foreach (FrameworkElement view in args.OldItems.OfType<FrameworkElement>())
                        {
                            // Only views actually in the panel are removed.
                            if (regionTarget.Children.Contains(view))
                            {
                                regionTarget.Children.Remove(view);
                            }
                        }
                    }
                };
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
