/*
 * ValidatingEntry is an Entry that passes each new BindingContext to an ErrorWatcher, which writes
 * that context's errors for ValidatedProperty into ErrorText. ZipCodeEntry is the same entry with
 * a five-character input limit.
 */
using Xamarin.Forms;

namespace BELSARIX.Controls
{
    /// <summary>
    /// An entry that shows, in ErrorText, the view model's errors for ValidatedProperty.
    /// </summary>
    public class ValidatingEntry : Entry
    {
        public static readonly BindableProperty ValidatedPropertyProperty = BindableProperty.Create(nameof(ValidatedProperty), typeof(string), typeof(ValidatingEntry));
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ValidatingEntry));

        readonly ErrorWatcher _errors;

        public ValidatingEntry()
        {
            // The watcher writes through this entry's own bindable properties, so ErrorText can be
            // bound by the page.
            _errors = new ErrorWatcher(this, ValidatedPropertyProperty, ErrorTextProperty);
        }

        public string ValidatedProperty
        {
            get => (string)GetValue(ValidatedPropertyProperty);
            set => SetValue(ValidatedPropertyProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _errors.Watch(BindingContext);
        }
    }

    /// <summary>
    /// Inherits the same error watching; only the length limit differs.
    /// </summary>
    public class ZipCodeEntry : ValidatingEntry
    {
        public ZipCodeEntry()
        {
            // Entry.MaxLength stops typing after five characters.
            MaxLength = 5;
        }
    }
}
