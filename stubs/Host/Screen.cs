// Part of the text host that stands in for Xamarin.Forms' Android renderer: it shows the page on
// screen as text, tells pages when they appear and disappear, answers alerts, and passes on taps,
// typing and slides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BRARITOR.Syvelix.Host
{
    sealed class Screen : IDisposable
    {
        readonly TextWriter output;
        Page shown;
        bool answerYes = true;

        public Screen(TextWriter output)
        {
            this.output = output;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                // An alert with one button has only its cancel button.
                var accept = alert.Accept != null && (answerYes || alert.Cancel == null);
                output.WriteLine($"ALERT {alert.Title} | {alert.Message} -> {(accept ? alert.Accept : alert.Cancel)}");
                alert.SetResult(accept);
            });
        }

        public void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

        public bool AnswerYes
        {
            set => answerYes = value;
        }

        static Page MainPage => Application.Current.MainPage;

        // The page on screen: the top modal page, else the current page of the navigation.
        public static Page Shown()
        {
            var modal = MainPage.Navigation.ModalStack.LastOrDefault();
            return Leaf(modal ?? MainPage);
        }

        static Page Leaf(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation when navigation.CurrentPage != null:
                    return Leaf(navigation.CurrentPage);
                case MasterDetailPage masterDetail when masterDetail.Detail != null:
                    return Leaf(masterDetail.Detail);
                default:
                    return page;
            }
        }

        // Follows a change of the page on screen, as the renderer does.
        public void Sync()
        {
            if (Application.Current?.MainPage == null)
                return;
            MainPage.IsPlatformEnabled = true;
            var page = Shown();
            if (page == shown)
                return;
            var previous = shown;
            shown = page;
            foreach (var p in PageAndContainers(page))
                p.IsPlatformEnabled = true;
            output.WriteLine("-> " + Header(page));
            previous?.SendDisappearing();
            page.SendAppearing();
        }

        // What the screen shows: the side menu while it is open, else the page on screen.
        static Page Displayed() =>
            MainPage is MasterDetailPage main && main.IsPresented && MainPage.Navigation.ModalStack.Count == 0 ? main.Master : Shown();

        static string Header(Page page) => $"{page.Title} ({page.GetType().Name})";

        // What the page shows, in order, hidden elements left out; list views are not entered.
        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is ListView)
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Visible(child))
                    yield return e;
        }

        static IEnumerable<Page> PageAndContainers(Page page)
        {
            for (Element e = page; e is Page p; e = e.Parent)
                yield return p;
        }

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string FileName(ImageSource source) => (source as FileImageSource)?.File;

        static string ToolbarText(ToolbarItem item) =>
            string.IsNullOrEmpty(item.Text) ? FileName(item.IconImageSource) : item.Text;

        // The rows of a list view: each item shown through the list's template.
        static List<(object Item, List<Element> Views)> Rows(ListView list)
        {
            var rows = new List<(object, List<Element>)>();
            if (list.ItemsSource == null)
                return rows;
            foreach (var item in list.ItemsSource)
            {
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                if (template?.CreateContent() is ViewCell cell)
                {
                    cell.BindingContext = item;
                    cell.Parent = list;
                    rows.Add((item, Visible(cell.View).ToList()));
                }
                else
                    rows.Add((item, new List<Element> { new Label { Text = item?.ToString() } }));
            }
            return rows;
        }

        // A row's labels and, in brackets, its icons (which mark rows, as a rated team's arrow does).
        static string RowText(List<Element> views) =>
            string.Join(" ", views.Select(v => v is Label l ? LabelText(l) : v is Image i && FileName(i.Source) != null ? $"[{FileName(i.Source)}]" : null)
                .Where(t => !string.IsNullOrEmpty(t)));

        public string Print()
        {
            var page = Displayed();
            var text = new StringBuilder("== " + Header(page) + " ==\n");
            foreach (var e in Visible(page))
            {
                switch (e)
                {
                    case Label label when !string.IsNullOrEmpty(LabelText(label)):
                        text.AppendLine(LabelText(label));
                        break;
                    case Entry entry:
                        text.AppendLine($"[Entry {entry.Placeholder}: {entry.Text}]");
                        break;
                    case Button button:
                        text.AppendLine($"[Button {button.Text}]" + (button.IsEnabled ? "" : " (disabled)"));
                        break;
                    case Slider slider:
                        text.AppendLine($"[Slider {slider.Value.ToString(CultureInfo.InvariantCulture)}]");
                        break;
                    case ActivityIndicator indicator when indicator.IsRunning:
                        text.AppendLine("(busy)");
                        break;
                    case ListView list:
                        foreach (var row in Rows(list))
                            text.AppendLine("- " + RowText(row.Views));
                        break;
                }
            }
            foreach (var item in PageAndContainers(page).SelectMany(p => p.ToolbarItems))
                text.AppendLine($"[Toolbar {ToolbarText(item)}]");
            return text.ToString();
        }

        static bool Has(string text, string part) =>
            text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        // Taps the first button, toolbar item or list row whose text, or icon file name, holds the text.
        public string Tap(string what)
        {
            var page = Displayed();
            foreach (var e in Visible(page))
            {
                if (e is Button button && (Has(button.Text, what) || Has(FileName(button.ImageSource), what)))
                {
                    if (!button.IsEnabled)
                        return $"[{button.Text}] is disabled";
                    ((IButtonController)button).SendClicked();
                    return null;
                }
                if (e is ListView list)
                {
                    var rows = Rows(list);
                    var index = rows.FindIndex(r => Has(RowText(r.Views), what));
                    if (index >= 0)
                    {
                        list.NotifyRowTapped(index, null);
                        return null;
                    }
                }
            }
            var toolbarItem = PageAndContainers(page).SelectMany(p => p.ToolbarItems).FirstOrDefault(t => Has(ToolbarText(t), what));
            if (toolbarItem == null)
                return $"nothing to tap holds \"{what}\"";
            ((IMenuItemController)toolbarItem).Activate();
            return null;
        }

        // Types the text into the entry one character at a time, as a keyboard does.
        public string Type(string placeholder, string text)
        {
            var entry = Visible(Shown()).OfType<Entry>().FirstOrDefault(en => Has(en.Placeholder, placeholder));
            if (entry == null)
                return $"no entry \"{placeholder}\"";
            foreach (var c in text)
                entry.Text = (entry.Text ?? "") + c;
            return null;
        }

        public string Slide(int number, double value)
        {
            var slider = Visible(Shown()).OfType<Slider>().Skip(number - 1).FirstOrDefault();
            if (slider == null)
                return $"no slider {number}";
            slider.Value = value;
            return null;
        }

        // Pulls the visible list down, as a finger does.
        public string Refresh()
        {
            var list = Visible(Shown()).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled);
            if (list == null)
                return "no list to refresh";
            list.SendRefreshing();
            return null;
        }

        // Opens the side menu and picks the entry; with no title it leaves the menu open.
        public string Menu(string title)
        {
            if (!(MainPage is MasterDetailPage main))
                return "no menu on this screen";
            main.IsPresented = true;
            if (title.Length == 0)
                return null;
            var list = Visible(main.Master).OfType<ListView>().FirstOrDefault();
            var index = list == null ? -1 : Rows(list).FindIndex(r => Has(RowText(r.Views), title));
            if (index < 0)
                return $"no menu entry \"{title}\"";
            list.NotifyRowTapped(index, null);
            return null;
        }

        // The back button: the page on top may take it, else the navigation goes back.
        public string Back()
        {
            var modal = MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    MainPage.Navigation.PopModalAsync();
                return null;
            }
            return MainPage.SendBackButtonPressed() ? null : "back would close the app";
        }
    }
}
