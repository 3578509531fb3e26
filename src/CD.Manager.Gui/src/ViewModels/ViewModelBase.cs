namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Implements a base class for view model which provides a common functionality
    /// to all derived types such as properties changed notification.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Invokes action on UI thread.
        /// </summary>
        /// <param name="action">The the action to invoke.</param>
        protected void InvokeOnUIThread(Action action)
        {
            // This uses the application's dispatcher rather than the Dispatcher property, so it
            // targets the UI thread even for view models built on another thread. Invoke is
            // synchronous: the caller waits until the action has run.
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(action);
                return;
            }

            // On the UI thread the action runs inline instead of being queued.
            action.Invoke();
        }

        /// <summary>
        /// Component errors collection holder.
        /// </summary>
        private readonly IDictionary<string, IList<string>> errors = new Dictionary<string, IList<string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase" /> class.
        /// </summary>
        public ViewModelBase()
        {
            // Captures the dispatcher of the constructing thread, which is the UI dispatcher only
            // when the view model is built there.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            // The static event holds a reference to every view model created, for as long as the
            // subscription stands.
            CultureResources.OnCultureChange += this.OnCultureChange;
        }

        /// <summary>
        /// Handles the culture change events from the culture resources by
        /// raising the <see cref="OnPropertyChanged()" /> for causing
        /// a potential update of culture dependent properties.
        /// </summary>
        /// <param name="sender">The sender which rises the event.</param>
        protected virtual void OnCultureChange(object sender)
        {
            // Raising with an empty name refreshes all bindings, so culture-dependent text is read
            // again.
            this.OnPropertyChanged();
        }

        /// <summary>
        /// Gets a reference to complete sequences of code related to the same object.
        /// </summary>
        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// As previous one, but raising of the event is not so prone to an error.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            // WPF treats an empty property name as a change to all properties.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Helper method which makes easy the raising of the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <typeparam name="T">The type of the property which is changed during the event.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The body must be a plain member access such as () => this.IsBusy; any other
            // expression fails this cast with InvalidCastException.
            var expression = (MemberExpression)propertyExpression.Body;
            var propertyName = expression.Member.Name;
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Occurs when the validation errors have changed for a property or for the entire entity.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Gets the validation errors for a specified property or for the entire entity.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve validation errors for; or null or <see cref="F:System.String.Empty" />,
        /// to retrieve entity-level errors.</param>
        /// <returns>
        /// The validation errors for the property or entity.
        /// </returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null name, or one with no stored errors, returns null rather than an empty
            // sequence.
            if (propertyName != null && this.errors.ContainsKey(propertyName))
            {
                return this.errors[propertyName];
            }

            return null;
        }

        /// <summary>
        /// Gets a value that indicates whether the entity has validation errors.
        /// </summary>
        public virtual bool HasErrors
        {
            // True while any property holds at least one error, because SetErrors never stores an
            // empty list.
            get { return this.errors.Count > 0; }
        }

        /// <summary>
        /// Raises the <see cref="ErrorsChanged" /> event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        /// <param name="errors">The validation errors for the property.</param>
        protected void SetErrors(string propertyName, IList<string> errors)
        {
            // Remove-then-add replaces earlier errors, and a null or empty list clears the
            // property. The list is stored as given, and ErrorsChanged fires even when nothing
            // changed.
            this.errors.Remove(propertyName);

            if (errors != null && errors.Count > 0)
            {
                this.errors.Add(propertyName, errors);
            }

            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
