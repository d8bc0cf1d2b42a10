// Part of the Xamarin.Forms.Platform.Android stand-in: the device's touch screen, read from
// standard input one line at a time, so a person can use the app from the start command.
//   show                  writes what the page shows
//   type <field>=<text>   types into the entry whose placeholder, or the label just before it, is <field>
//   type <text>           types into the first field (in a row's card: its field)
//   pick <title>=<item>   chooses <item> in the picker titled <title>, or after the label <title>
//   tap <text>            taps the Android dialog's button, or the button or the option showing <text>, or else the field <text> (it gets the focus)
//                         or the picture under the label <text>
//   toggle [<label>]      flips the switch or check box after the label <label> (or the first one)
//   select <text>         taps the list row showing <text>
//   back                  goes back one page
//   gps on|off            turns the device's GPS on or off (FIELDSERVICE_GPS); the system broadcasts the change
//   jobs                  runs the scheduled background jobs now (as adb's jobscheduler run does)
//   <command> @ <row>     runs type/pick/tap inside a list row's card (<row>: its text or its number, from 1)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    static class Screen
    {
        static int started;

        public static void Start(Application app)
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    var command = line.Trim();
                    if (command.Length == 0) continue;
                    Looper.MainLooper.Post(() =>
                    {
                        try { Console.WriteLine("[input] " + Run(Application.Current ?? app, command)); }
                        catch (Exception ex) { Console.WriteLine("[input] " + ex.Message); }
                    });
                }
            }) { IsBackground = true, Name = "screen" }.Start();
        }

        static string Run(Application app, string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var arg = space < 0 ? "" : command.Substring(space + 1).Trim();
            var views = Visible(app).ToList();
            var at = (" " + arg).LastIndexOf(" @ ", StringComparison.Ordinal);
            if (at >= 0)
            {
                var row = (" " + arg).Substring(at + 3).Trim();
                arg = (" " + arg).Substring(0, at).Trim();
                var cell = views.OfType<ListView>().Select(l => Cell(l, row)).FirstOrDefault(c => c != null);
                if (cell == null) return "no row " + row;
                views = Walk(cell).ToList();
            }
            var split = arg.Split(new[] { '=' }, 2);
            switch (verb)
            {
                case "show":
                    foreach (var text in views.Select(Describe).Where(t => t != null)) Console.WriteLine("  " + text);
                    return "shown";
                case "type":
                    var entry = split.Length == 1 ? views.OfType<InputView>().FirstOrDefault() : Field(views, split[0]);
                    if (entry == null) return "no field " + split[0];
                    if (!entry.IsEnabled) return split[0] + " is disabled";
                    entry.Text = split[split.Length - 1];
                    return "typed into " + split[0];
                case "pick":
                    var picker = views.OfType<Picker>().FirstOrDefault(p => Same(p.Title, split[0]) || Same(LabelBefore(views, p)?.TrimEnd(':'), split[0]));
                    if (picker == null) return "no picker " + split[0];
                    if (!picker.IsEnabled) return split[0] + " is disabled";
                    var index = picker.Items.ToList().FindIndex(i => Same(i, split.Length > 1 ? split[1] : ""));
                    if (index < 0) return "no item " + (split.Length > 1 ? split[1] : "") + " in " + string.Join(", ", picker.Items);
                    picker.SelectedIndex = index;
                    return "picked " + picker.Items[index];
                case "tap":
                    if (global::Android.Runtime.AndroidHost.TapDialogButton(arg)) return "tapped " + arg;
                    var button = views.OfType<Button>().FirstOrDefault(b => Same(b.Text, arg));
                    var option = views.OfType<RadioButton>().FirstOrDefault(r => Same(r.Content as string, arg));
                    if (button == null && option != null)
                    {
                        option.IsChecked = true;
                        return "checked " + arg;
                    }
                    var field = button == null ? Field(views, arg) : null;
                    if (field != null && field.IsEnabled)
                    {
                        // A touch on a field gives it the focus, which raises Focused (the form's triggers open their pages).
                        var focused = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                        field.SetValue(focused, true);
                        field.SetValue(focused, false);
                        return "touched " + arg;
                    }
                    var picture = views.OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Same(LabelBefore(views, v)?.TrimEnd(':'), arg));
                    if (button == null && picture != null)
                    {
                        var gesture = picture.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                        gesture.Command?.Execute(gesture.CommandParameter);
                        return "tapped " + arg;
                    }
                    if (button == null) return "no button " + arg + (field != null ? " (" + arg + " is disabled)" : "");
                    ((IButtonController)button).SendClicked();
                    return "tapped " + arg;
                case "toggle":
                    var toggle = views.OfType<View>().FirstOrDefault(t => (t is Switch || Checked(t) != null) && (arg.Length == 0 || Same(LabelBefore(views, t), arg)));
                    if (toggle == null) return "no switch " + arg;
                    if (toggle is Switch sw) sw.IsToggled = !sw.IsToggled;
                    else Checked(toggle).SetValue(toggle, !(bool)Checked(toggle).GetValue(toggle));
                    var now = toggle is Switch on ? on.IsToggled : (bool)Checked(toggle).GetValue(toggle);
                    return "switched " + (now ? "on" : "off");
                case "select":
                    foreach (var list in views.OfType<ListView>())
                    {
                        var item = Items(list).FirstOrDefault(i => Same(RowText(i), arg));
                        if (item == null) continue;
                        list.SelectedItem = item;
                        return "selected " + arg;
                    }
                    return "no row " + arg;
                case "gps":
                    Environment.SetEnvironmentVariable("FIELDSERVICE_GPS", arg);
                    global::Android.Runtime.AndroidHost.SendSystemBroadcast("android.location.PROVIDERS_CHANGED");
                    return "gps " + arg;
                case "jobs":
                    global::Android.Runtime.AndroidHost.RunJobs();
                    return "jobs run";
                case "back":
                    var nav = Navigation(app);
                    if (nav == null || nav.NavigationStack.Count < 2) return "nothing to go back to";
                    nav.PopAsync();
                    return "back";
                default:
                    return "unknown command " + verb + " (show, type, pick, tap, toggle, select, back, gps, jobs)";
            }
        }

        /// <summary>A check box's Checked property (check boxes come from other libraries).</summary>
        static PropertyInfo Checked(View view) => view.GetType().GetProperty("Checked") is PropertyInfo p && p.PropertyType == typeof(bool) ? p : null;

        static InputView Field(List<Element> views, string name) =>
            views.OfType<InputView>().FirstOrDefault(e => Same(e.Placeholder, name) || Same(LabelBefore(views, e)?.TrimEnd(':'), name));

        static string LabelBefore(List<Element> views, Element view) =>
            views.Take(views.IndexOf(view)).LastOrDefault(v => v is Label || v is InputView || v is Picker || v is Switch) is Label label ? label.Text : null;

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static INavigation Navigation(Application app)
        {
            var page = app.MainPage;
            if (page is NavigationPage nav && nav.CurrentPage is MasterDetailPage md && md.Detail is NavigationPage detail && detail.Navigation.NavigationStack.Count > 1)
                return detail.Navigation;
            return page?.Navigation;
        }

        /// <summary>The pages on screen: the top modal page, or the current page (a master-detail page shows both sides).</summary>
        static IEnumerable<Page> Pages(Application app)
        {
            var page = app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page is NavigationPage nav) page = nav.CurrentPage;
            if (page is MasterDetailPage md)
            {
                var detail = md.Detail;
                while (detail is NavigationPage nav) detail = nav.CurrentPage;
                return new[] { md.Master, detail }.Where(p => p != null);
            }
            return page == null ? Enumerable.Empty<Page>() : new[] { page };
        }

        static IEnumerable<Element> Visible(Application app) => Pages(app).SelectMany(p => Walk(p));

        static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement v && !v.IsVisible) yield break;
            yield return element;
            if (element is ListView) yield break;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var e in Walk(child)) yield return e;
        }

        /// <summary>The card the list shows for the row, made from its template as the list makes it.</summary>
        static Element Cell(ListView list, string row)
        {
            var items = Items(list).ToList();
            var index = int.TryParse(row, out var number) ? number - 1 : items.FindIndex(i => Same(RowText(i), row));
            if (index < 0 || index >= items.Count) return null;
            var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];
            return cell is ViewCell view ? (Element)view.View : cell;
        }

        static IEnumerable<object> Items(ListView list) => (list.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        static string RowText(object item)
        {
            foreach (var name in new[] { "Text", "Descripcion", "TicketDescripcion", "Name", "Nombre", "CodigoManguera" })
            {
                var value = item.GetType().GetProperty(name)?.GetValue(item);
                if (value != null) return value.ToString();
            }
            return item.ToString();
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Page p when !string.IsNullOrEmpty(p.Title): return "page: " + p.Title;
                case Label l when !string.IsNullOrEmpty(l.Text): return "label: " + l.Text;
                case SearchBar b: return "search " + b.Placeholder + ": " + b.Text;
                case Entry e: return "field " + e.Placeholder + ": " + (e.IsPassword && !string.IsNullOrEmpty(e.Text) ? "****" : e.Text) + (e.IsEnabled ? "" : " (disabled)");
                case Editor e: return "field " + LabelBefore(Walk(e.Parent).ToList(), e) + ": " + e.Text;
                case RadioButton r: return "option: " + r.Content + (r.IsChecked ? " (checked)" : "");
                case Switch t: return "switch: " + (t.IsToggled ? "on" : "off");
                case View c when Checked(c) != null: return "check: " + ((bool)Checked(c).GetValue(c) ? "on" : "off");
                case Picker p: return "picker " + p.Title + ": " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "-") + " [" + string.Join(", ", p.Items) + "]" + (p.IsEnabled ? "" : " (disabled)");
                case Button b when !string.IsNullOrEmpty(b.Text): return "button: " + b.Text;
                case ListView list: return "list: " + string.Join(" | ", Items(list).Select(RowText));
                default: return null;
            }
        }
    }
}
