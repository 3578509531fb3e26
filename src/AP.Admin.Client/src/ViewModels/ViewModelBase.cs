using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Helpers;

namespace Eldatix.CD.Admin.Client.ViewModels
{
    /// <summary>
    /// Base of the view models: change notification, busy state, a title translated from a resource key
    /// (re-read when the culture changes) and the help topic of the page, set when the page is navigated to.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, INavigationAware
    {
        private readonly string _titleKey;
        private string _title;
        private bool _isBusy;

        public ViewModelBase(IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : this(null, eventAggregator, helpProvider)
        {
        }

        public ViewModelBase(string titleKey, IEventAggregator eventAggregator, IHelpProvider helpProvider)
        {
            EventAggregator = eventAggregator;
            HelpProvider = helpProvider;
            // View models are created by the container on the UI thread.
            Dispatcher = Dispatcher.CurrentDispatcher;
            _titleKey = titleKey;
            if (_titleKey != null)
            {
                TranslateTitle();
                eventAggregator.GetEvent<CultureChanged>().Subscribe(culture => InvokeOnUIThread(TranslateTitle));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected IEventAggregator EventAggregator { get; }

        protected IHelpProvider HelpProvider { get; }

        protected Dispatcher Dispatcher { get; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// While busy the commands of the view model cannot execute; every change re-queries them.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                    foreach (var command in GetType().GetProperties().Where(p => typeof(DelegateCommandBase).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0))
                    {
                        (command.GetValue(this) as DelegateCommandBase)?.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private void TranslateTitle()
        {
            Title = CultureResources.GetTranslatedString(_titleKey);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyName = ((MemberExpression)propertyExpression.Body).Member.Name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the action on the thread that created the view model, at once when called from it.
        /// </summary>
        protected void InvokeOnUIThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// The help topic of the page; empty for a view model that is no page.
        /// </summary>
        protected virtual string GetHelpId()
        {
            return string.Empty;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            HelpProvider.SetCurrentHelpContext(new AdminClientHelpContext(GetHelpId()));
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
