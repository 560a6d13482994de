/*
 * Composite date input made of a month picker and a year picker laid out side by side. Either
 * picker's selection change writes Date, which is bound two-way, but only once both pickers have a
 * selection. ValidatedProperty and ErrorText feed an ErrorWatcher, which is re-pointed at each new
 * BindingContext. FontSize is passed down to both pickers by binding.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BELSARIX.Controls
{
    /// <summary>
    /// A month and a year picker; Date becomes the 1st of the picked month once both are picked.
    /// </summary>
    public class MonthYearPicker : StackLayout
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(MonthYearPicker), default(DateTime), BindingMode.TwoWay);
        public static readonly BindableProperty ValidatedPropertyProperty = BindableProperty.Create(nameof(ValidatedProperty), typeof(string), typeof(MonthYearPicker));
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(MonthYearPicker));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(MonthYearPicker), -1d);

        /// <summary>
        /// MonthNames has thirteen entries, the last for thirteen-month calendars, so Take(12)
        /// keeps only January to December in index order.
        /// </summary>
        readonly Picker _month = new Picker { Title = "Birth Month", ItemsSource = DateTimeFormatInfo.CurrentInfo.MonthNames.Take(12).ToList() };
        /// <summary>
        /// Index 0 is this year minus 16 and index 99 is this year minus 115, newest first.
        /// </summary>
        readonly Picker _year = new Picker { Title = "Birth Year", ItemsSource = Enumerable.Range(0, 100).Select(i => DateTime.Today.Year - 16 - i).ToList() };
        readonly ErrorWatcher _errors;

        public MonthYearPicker()
        {
            _errors = new ErrorWatcher(this, ValidatedPropertyProperty, ErrorTextProperty);
            Orientation = StackOrientation.Horizontal;
            foreach (var picker in new[] { _month, _year })
            {
                picker.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Both pickers bind to this control's FontSize, so setting it once resizes both.
                picker.SetBinding(Picker.FontSizeProperty, new Binding(nameof(FontSize), source: this));
                picker.SelectedIndexChanged += (s, e) =>
                {
                    // Month index 0 is January, hence the +1: index 2 with year item Y gives 1
                    // March of Y. A picker later cleared back to -1 leaves Date as it was.
                    if (_month.SelectedIndex >= 0 && _year.SelectedIndex >= 0)
                        Date = new DateTime((int)_year.SelectedItem, _month.SelectedIndex + 1, 1);
                };
                Children.Add(picker);
            }
        }

        /// <summary>
        /// default(DateTime) is DateProperty's default, so false means no month and year have been
        /// picked or bound yet.
        /// </summary>
        public static bool IsValidDate(DateTime date) => date != default(DateTime);

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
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

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Each new context replaces the old error subscription, so errors follow the current view
        /// model.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _errors.Watch(BindingContext);
        }
    }
}
