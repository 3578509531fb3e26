/*
 * MEF-exported navigation service that resolves page views from the composition container and
 * places them in NavigationArea's swipeWrapper panel. Page changes are animated by moving the left
 * margin of the views. Every public method runs its work through the UI dispatcher synchronously,
 * so a call from a background thread blocks until the work is done. The service tracks the current
 * and previous view, and the current view becomes the navigation area's DataContext. Popups for
 * plain content, errors and log saving are modal PopUpWindows owned by the given or main window.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.ViewModels;
using Eldatix.CD.Manager.Gui.Views;

namespace Eldatix.CD.Manager.Gui.Navigation
{
    [Export(typeof(INavigationService))]
    internal class NavigationService : INavigationService
    {
        /// <summary>
        /// Length of each swipe animation in milliseconds.
        /// </summary>
        private const int AnimationDuration = 300;

        private readonly NavigationArea _navigationView;
        private readonly CompositionContainer _container;
        private readonly GlobalConfiguration _globalConfiguration;
        /// <summary>
        /// Shared only by right swipes. Animate stops and clears it before every animated
        /// navigation, so a new right swipe replaces any that is still running. Left swipes build
        /// their own storyboard on each call.
        /// </summary>
        private readonly Storyboard _navigationStoryboard;
        private object _previous;
        private object _current;

        [ImportingConstructor]
        public NavigationService(NavigationArea navigationView, CompositionContainer container, GlobalConfiguration globalConfiguration)
        {
            _navigationView = navigationView;
            _container = container;
            _globalConfiguration = globalConfiguration;
            _navigationStoryboard = new Storyboard();
        }

        public T NavigateToView<T>(NavigationAnimation animation) where T : INavigatableView
        {
            // The view is assigned inside the lambda. Because InvokeOnUiThread runs synchronously,
            // it is set before the method returns.
            T viewToNavigate = default(T);

            InvokeOnUiThread(() =>
            {
                // Whether this returns a new or a shared instance depends on the creation policy
                // of the view's export.
                viewToNavigate = _container.GetExportedValue<T>();
                Navigate(viewToNavigate, animation);
            });

            return viewToNavigate;
        }

        public void NavigateToExistingView(INavigatableView existingView, NavigationAnimation animation)
        {
            InvokeOnUiThread(() => { Navigate(existingView, animation); });
        }

        public void ShowPopup(string title, object content)
        {
            InvokeOnUiThread(() =>
            {
                var window = new PopUpWindow(content)
                {
                    Title = title,
                    Owner = Application.Current.MainWindow
                };

                using (var popup = window)
                {
                    popup.ShowDialog();
                }
            });
        }

        public void ShowError(string title, string content)
        {
            InvokeOnUiThread(() =>
            {
                // Errors get a fresh view model with its header hidden. ShowDialog blocks until
                // the user closes the window.
                var viewModel = new ErrorViewModel(this, _globalConfiguration);
                var errorView = new ErrorWindow(viewModel);

                viewModel.ShowHeader = false;
                viewModel.Message = content;

                var window = new PopUpWindow(errorView)
                {
                    Title = title,
                    Owner = Application.Current.MainWindow
                };

                using (var popup = window)
                {
                    popup.ShowDialog();
                }
            });
        }

        public void ShowSaveLogs(string title, Window owner = null)
        {
            InvokeOnUiThread(() =>
            {
                var viewModel = new SaveLogsViewModel(this, _globalConfiguration);
                var view = new SaveLogsWindow(viewModel);

                viewModel.ShowHeader = false;

                var window = new PopUpWindow(view)
                {
                    Title = title,
                    Owner = owner ?? Application.Current.MainWindow
                };

                using (var popup = window)
                {
                    // Saving starts only after the popup has rendered. Closing is cancelled while
                    // the view model reports CloseEnabled as false.
                    popup.ContentRendered += (sender, args) => viewModel.SaveLogsAsync();
                    popup.Closing += (sender, args) => args.Cancel = !viewModel.CloseEnabled;
                    popup.ShowDialog();
                }
            });
        }

        private void UpdateNavigationView()
        {
            _navigationView.DataContext = _current;
        }

        private void Navigate(INavigatableView viewToNavigate, NavigationAnimation animation)
        {
            _previous = _current;
            _current = viewToNavigate;
            // The view model is notified before its view is put on screen.
            viewToNavigate.ViewModel.OnNavigate();

            // With no animation requested, or on the first navigation when the panel is still
            // empty, the panel's content is simply replaced.
            if (animation == NavigationAnimation.None || _navigationView.swipeWrapper.Children.Count == 0)
            {
                _navigationView.swipeWrapper.Children.Clear();
                _navigationView.swipeWrapper.Children.Add(CreateNewViewPlaceholder(viewToNavigate));
                _navigationView.IsHitTestVisible = true;
            }
            else
            {
                // The view currently shown is taken as the panel's first child.
                var originalView = _navigationView.swipeWrapper.Children[0] as ContentControl;
                Animate(originalView, viewToNavigate, animation);
            }

            UpdateNavigationView();
        }

        /// <summary>
        /// The new view is appended after the original one. The original's left margin animates to
        /// minus the area's width, moving it out to the left, and it is removed once the storyboard
        /// completes.
        /// </summary>
        private void SwipeOriginalViewLeft(ContentControl originalView, ContentControl newView)
        {
            var swipeLeft = new ThicknessAnimation
            {
                To = new Thickness(0 - _navigationView.ActualWidth, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(AnimationDuration),
                EasingFunction = new ExponentialEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Exponent = 3
                }
            };

            _navigationView.swipeWrapper.Children.Add(newView);

            Storyboard.SetTarget(swipeLeft, originalView);
            Storyboard.SetTargetProperty(swipeLeft, new PropertyPath(FrameworkElement.MarginProperty));

            var storyboard = new Storyboard
            {
                Children =
                {
                    swipeLeft
                }
            };

            storyboard.Completed += (s, e) => NavigationStoryboardOnCompleted(originalView);

            // This storyboard is local to the call, so Animate's Stop and Clear on the shared
            // storyboard do not affect it.
            storyboard.Begin();
        }

        private void SwipeNewViewRight(ContentControl originalView, ContentControl newView)
        {
            var swipeRight = new ThicknessAnimation
            {
                To = new Thickness(0, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(AnimationDuration),
                EasingFunction = new ExponentialEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Exponent = 3
                }
            };

            // The new view starts one area-width to the left and is placed first in the panel,
            // then its margin animates back to zero.
            newView.Margin = new Thickness(0 - _navigationView.ActualWidth, 0, 0, 0);
            _navigationView.swipeWrapper.Children.Insert(0, newView);

            Storyboard.SetTarget(swipeRight, newView);
            Storyboard.SetTargetProperty(swipeRight, new PropertyPath(FrameworkElement.MarginProperty));
            _navigationStoryboard.Children.Add(swipeRight);

            _navigationStoryboard.Completed += (s, e) =>
            {
                // The held end value is kept as the local margin, so stopping the shared
                // storyboard later leaves the page in place.
                newView.Margin = new Thickness(0, 0, 0, 0);
                NavigationStoryboardOnCompleted(originalView);
            };

            _navigationStoryboard.Begin();
        }

        /// <summary>
        /// Leaves only the incoming view in the panel and makes the area respond to input again.
        /// </summary>
        private void NavigationStoryboardOnCompleted(ContentControl originalView)
        {
            _navigationView.swipeWrapper.Children.Remove(originalView);
            _navigationView.IsHitTestVisible = true;
        }

        private void Animate(ContentControl originalView, INavigatableView viewToNavigate, NavigationAnimation animation)
        {
            _navigationStoryboard.Stop();
            _navigationStoryboard.Children.Clear();

            if (animation == NavigationAnimation.SwipeLeft)
            {
                SwipeOriginalViewLeft(originalView, CreateNewViewPlaceholder(viewToNavigate));
            }
            else
            {
                SwipeNewViewRight(originalView, CreateNewViewPlaceholder(viewToNavigate));
            }
        }

        /// <summary>
        /// Wraps the view in a ContentControl whose content is bound to the view itself through the
        /// "." path. Its width is fixed to the area's current width, so both pages have the same
        /// width during a swipe.
        /// </summary>
        private ContentControl CreateNewViewPlaceholder(INavigatableView viewToDisplay)
        {
            var binding = new Binding(".")
            {
                Source = viewToDisplay
            };

            var cc = new ContentControl { Width = _navigationView.ActualWidth };
            cc.SetBinding(ContentControl.ContentProperty, binding);
            return cc;
        }

        /// <summary>
        /// Runs the action inline when already on the UI thread; otherwise it is passed to
        /// Dispatcher.Invoke, which waits for it to finish.
        /// </summary>
        private void InvokeOnUiThread(Action action)
        {
            var uiDispatcher = Application.Current.Dispatcher;

            if (!uiDispatcher.CheckAccess())
            {
                uiDispatcher.Invoke(action);
                return;
            }

            action.Invoke();
        }
    }
}
