/*
 * Copies a view model's validation errors onto a view. The owning control creates one with its own
 * ValidatedProperty and ErrorText bindable properties and calls Watch with each new
 * BindingContext. Watch moves the ErrorsChanged subscription to that context and refreshes at
 * once, and later events refresh only for the watched property name.
 */
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace BELSARIX.Controls
{
    /// <summary>
    /// Follows the BindingContext's INotifyDataErrorInfo and puts the errors of the view's
    /// ValidatedProperty, joined by newlines, into its ErrorText (null when there are none).
    /// </summary>
    class ErrorWatcher
    {
        readonly BindableObject _view;
        readonly BindableProperty _validatedProperty;
        readonly BindableProperty _errorText;
        /// <summary>
        /// The context currently subscribed to, kept so the next Watch can detach from it.
        /// </summary>
        INotifyDataErrorInfo _source;

        public ErrorWatcher(BindableObject view, BindableProperty validatedProperty, BindableProperty errorText)
        {
            _view = view;
            _validatedProperty = validatedProperty;
            _errorText = errorText;
        }

        public void Watch(object context)
        {
            // The old source must be unsubscribed first, or its ErrorsChanged events would keep
            // overwriting this view's ErrorText after the context changed.
            if (_source != null)
                _source.ErrorsChanged -= OnErrorsChanged;
            _source = context as INotifyDataErrorInfo;
            if (_source != null)
                _source.ErrorsChanged += OnErrorsChanged;
            Show();
        }

        void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Errors raised for any other property name leave ErrorText as it is.
            if (e.PropertyName == (string)_view.GetValue(_validatedProperty))
                Show();
        }

        void Show()
        {
            var property = (string)_view.GetValue(_validatedProperty);
            // With no source or no property name the result is empty, which the next line turns
            // into null; two errors "Required" and "Too short" give "Required\nToo short".
            var errors = _source == null || property == null ? "" : string.Join("\n", _source.GetErrors(property).Cast<object>());
            _view.SetValue(_errorText, errors.Length == 0 ? null : errors);
        }
    }
}
