/*
 * Value converters for XAML bindings: boolean negation, a non-empty test, extraction of the item
 * from list tap and selection events, and lowercasing.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BELSARIX.Converters
{
    public class NegateBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a bool; null or any other type makes the unboxing cast throw. Negation
        /// is its own inverse, so both directions are the same.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }

    /// <summary>
    /// True for a non-empty string or any other non-null value.
    /// </summary>
    public class NotEmptyConverter : IValueConverter
    {
        /// <summary>
        /// "" gives false, "a" gives true, a boxed 0 gives true because only null counts as empty
        /// for non-strings.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string text ? text.Length > 0 : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The item of an item-tapped or selection-changed event.
    /// </summary>
    public class SelectedItemConverter : IValueConverter
    {
        /// <summary>
        /// A tap yields the tapped item, a selection change its selected item, and any other value
        /// yields null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ItemTappedEventArgs tapped ? tapped.Item : (value as SelectedItemChangedEventArgs)?.SelectedItem;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class LowercaseConverter : IValueConverter
    {
        /// <summary>
        /// Null stays null; lowercasing uses the current culture's rules.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString().ToLower();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
