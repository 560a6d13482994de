// Stand-in for the phone's screen and touch input: launches the app, draws its page as text and passes on touches.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace DeviceHost
{
    public class Phone
    {
        // One drawn line, the text a touch names it by, and the element it shows.
        record Item(string Line, string Key, Element Element);

        public Phone() => AndroidDevice.Launch(typeof(BELSARIX.Droid.MainActivity).Assembly);

        /// <summary>False once the user quit, or pressed back on the first page.</summary>
        public bool Running { get; private set; } = true;

        // The pages from the top one in: a NavigationPage holds its current page, a FlyoutPage its open menu or detail.
        static IEnumerable<Page> Chain()
        {
            var main = Application.Current.MainPage;
            for (var page = main.Navigation.ModalStack.LastOrDefault() ?? main; page != null;)
            {
                yield return page;
                page = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail) : null;
            }
        }

        /// <summary>The page the user sees: its title, then one line per visible element.</summary>
        public string Screen()
        {
            var page = Chain().Last();
            return string.Join(Environment.NewLine, Items().Select(i => i.Line).Prepend($"# {page.Title}"));
        }

        /// <summary>Runs one touch line (an empty one just lets the app run, e.g. its timers); returns the screen after it,
        /// or one line saying what was not understood or found.</summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var error = words[0] switch
            {
                "" => Run(() => { }),
                "tap" => Tap(rest),
                "type" => Field<Entry>(rest, (entry, text) => { entry.Text = text; return null; }),
                "pick" => Field<Picker>(rest, Pick),
                "back" => Run(Back),
                "menu" => Chain().OfType<FlyoutPage>().FirstOrDefault() is FlyoutPage flyout
                    ? Run(() => flyout.IsPresented = !flyout.IsPresented) : "No menu on this page",
                "sleep" => Run(AndroidDevice.Sleep),
                "resume" => Run(AndroidDevice.Resume),
                "push" => Run(() => AndroidDevice.Push(rest)),
                "quit" => Run(() => Running = false),
                _ => $"Unknown touch: {line} (tap, type, pick, back, menu, sleep, resume, push, quit)"
            };
            return error ?? (Running ? Screen() : "");
        }

        static string Run(Action action)
        {
            AndroidDevice.Run(action);
            return null;
        }

        static List<Item> Items()
        {
            var items = new List<Item>();
            Draw(Chain().Last(), items, "");
            return items;
        }

        // Draws the visible elements in order and returns the prefix (a check box's or switch's state) for the next line.
        static string Draw(Element element, List<Item> items, string prefix)
        {
            if (element is VisualElement { IsVisible: false } || element is ActivityIndicator { IsRunning: false })
                return prefix;
            var start = items.Count;
            void Add(string line, string key) => items.Add(new Item(prefix + line, key, element));
            switch (element)
            {
                case Label label:
                    var text = OneLine(label.FormattedText?.ToString() ?? label.Text);
                    if (text != "")
                        Add(text, text);
                    break;
                case Button button:
                    Add($"[{button.Text}]", button.Text);
                    break;
                case Entry entry:
                    Add($"[{Name(entry)}: {(string.IsNullOrEmpty(entry.Text) ? "___" : entry.Text)}]", Name(entry));
                    break;
                case Picker picker:
                    Add($"<{Name(picker)}: {picker.SelectedItem?.ToString() ?? "___"}>", Name(picker));
                    break;
                case Image image:
                    Add($"Image: {image.Source switch { FileImageSource file => file.File, UriImageSource uri => uri.Uri.ToString(), null => "none", _ => "resource" }}", "image");
                    break;
                case ActivityIndicator:
                    Add("(busy)", "busy");
                    break;
                case CheckBox box:
                    return prefix + (box.IsChecked ? "(x) " : "( ) ");
                default:
                    foreach (var child in element.LogicalChildren)
                        prefix = Draw(child, items, prefix);
                    // Something tappable that shows no text is drawn, and tapped, by its kind.
                    if (items.Count == start && element is View { GestureRecognizers.Count: > 0 })
                        Add($"[{element.GetType().Name.ToLowerInvariant()}]", element.GetType().Name.ToLowerInvariant());
                    break;
            }
            var error = element.GetType().GetProperty("ErrorText")?.GetValue(element) as string;
            if (!string.IsNullOrEmpty(error) && items.Count > start)
                items[^1] = items[^1] with { Line = $"{items[^1].Line}  ! {OneLine(error)}" };
            return items.Count > start ? "" : prefix;
        }

        static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace('\n', ' ');

        static string Name(Element field) =>
            (field is Entry entry ? entry.Placeholder : (field as Picker)?.Title) ?? AutomationProperties.GetName(field);

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        // Taps the first tappable element on screen named by the text (exactly, else containing it): a button, or the
        // nearest element from the named one up that has a tap gesture.
        static string Tap(string text)
        {
            var items = Items().Select(i => (i.Key, Element: Tappable(i.Element))).Where(i => i.Key != null && i.Element != null).ToList();
            var element = items.FirstOrDefault(i => Same(i.Key, text)).Element ?? items.FirstOrDefault(i => i.Key.Contains(text, StringComparison.OrdinalIgnoreCase)).Element;
            if (element == null)
                return $"Nothing to tap: {text}";
            return Run(() =>
            {
                if (element is Button button)
                    ((IButtonController)button).SendClicked();
                else
                    foreach (var tap in ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>())
                        if (tap.Command?.CanExecute(tap.CommandParameter) == true)
                            tap.Command.Execute(tap.CommandParameter);
            });
        }

        static Element Tappable(Element element) =>
            element == null || element is Button || element is View { GestureRecognizers.Count: > 0 } ? element : Tappable(element.Parent);

        // "FIELD VALUE": the most leading words that name a field on screen (placeholder, title or accessibility name).
        static string Field<T>(string rest, Func<T, string, string> set) where T : Element
        {
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var fields = Items().Select(i => i.Element).OfType<T>().ToList();
            for (var n = words.Length; n > 0; n--)
            {
                var name = string.Join(" ", words.Take(n));
                if (fields.FirstOrDefault(f => Same(Name(f), name) || Same(AutomationProperties.GetName(f), name)) is T field)
                {
                    string error = null;
                    AndroidDevice.Run(() => error = set(field, string.Join(" ", words.Skip(n))));
                    return error;
                }
            }
            return $"No field named in: {rest}";
        }

        static string Pick(Picker picker, string value)
        {
            var index = picker.Items.ToList().FindIndex(item => Same(item, value));
            if (index < 0)
                return $"No {value} in {Name(picker)}: {string.Join(", ", picker.Items)}";
            picker.SelectedIndex = index;
            return null;
        }

        // The hardware back button: closes an open menu, else pops the top page (as Prism does, the popped page is
        // left and destroyed and the shown one navigated to); on the first page it quits.
        async void Back()
        {
            var chain = Chain().ToList();
            if (chain.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage open)
            {
                open.IsPresented = false;
                return;
            }
            var navigation = chain.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
            var main = Application.Current.MainPage;
            var popped = navigation != null ? await navigation.PopAsync(false)
                : main.Navigation.ModalStack.Count > 0 ? await main.Navigation.PopModalAsync(false) : null;
            if (popped == null)
            {
                Running = false;
                return;
            }
            var parameters = new NavigationParameters();
            PageUtilities.Remove(popped, parameters);
            (Chain().Last().BindingContext as INavigationAware)?.OnNavigatedTo(parameters);
        }
    }
}
