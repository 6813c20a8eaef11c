// Part of the phone platform stand-in: what the phone's screen shows, as text. A page is written
// with its type and title, the title view, the menu (an item without text by its icon's name), and
// its visible labels, buttons, radio buttons, entries, pickers, sliders, images (by the name of the
// image they load) and web views (their page is written to a file, as the phone's browser view
// would load it); list rows, collection items and the current carousel item are realized as a
// renderer would, and selected collection items are marked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PlatformStandIn
{
    public static class Screen
    {
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The page shown: the top modal page, else the main page (its current page).</summary>
        public static Page TopPage
        {
            get
            {
                var mainPage = Application.Current?.MainPage;
                var page = mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
                return page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;
            }
        }

        public static string Describe(Page page)
        {
            var text = new StringBuilder();
            var shown = page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;
            text.AppendLine($"=== {shown?.GetType().Name} {shown?.Title}".TrimEnd());
            if (shown != null)
            {
                if (NavigationPage.GetTitleView(shown) is View titleView)
                {
                    Visit(titleView, "  title ", text);
                }

                var menu = shown.ToolbarItems.Select(MenuText).Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (menu.Any())
                {
                    text.AppendLine($"  menu: {string.Join(" | ", menu)}");
                }

                Visit(shown, "  ", text);
            }

            return text.ToString().TrimEnd();
        }

        /// <summary>A menu item shows its text, else its icon: [name].</summary>
        public static string MenuText(ToolbarItem item) =>
            !string.IsNullOrEmpty(item.Text) ? item.Text : ImageName(item.IconImageSource) is string icon ? $"[{icon}]" : null;

        /// <summary>
        /// The short name of the image a source loads: the file or resource name without its folder
        /// and extension ("resource://….Img.symbol_state_ok_big.svg" is symbol_state_ok_big). A
        /// source made from an embedded resource keeps its name in the stream it opens, as the
        /// renderer finds it.
        /// </summary>
        public static string ImageName(object source)
        {
            string name;
            switch (source)
            {
                case string text:
                    name = text;
                    break;
                case FileImageSource file:
                    name = file.File;
                    break;
                case UriImageSource uri:
                    name = uri.Uri?.AbsolutePath;
                    break;
                case StreamImageSource stream:
                    name = CapturedText(stream.Stream, 3);
                    break;
                default:
                    return null;
            }

            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            name = name.Split('/').Last();
            var extension = Path.GetExtension(name);
            name = name.Substring(0, name.Length - extension.Length);
            return name.Split('.').Last();
        }

        private static string CapturedText(Delegate function, int depth)
        {
            if (function?.Target == null || depth == 0)
            {
                return null;
            }

            foreach (var field in function.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                switch (field.GetValue(function.Target))
                {
                    case string text:
                        return text;
                    case Delegate inner when CapturedText(inner, depth - 1) is string text:
                        return text;
                }
            }

            return null;
        }

        /// <summary>What a picker shows: its selected item's text, else its title.</summary>
        public static string PickerText(Picker picker) =>
            picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : $"({picker.Title})";

        /// <summary>Whether the view shows a selected item of a collection.</summary>
        private static bool IsSelected(Element element) =>
            element is View view && view.Parent is SelectableItemsView collection && view.BindingContext != null &&
            (collection.SelectionMode == SelectionMode.Multiple
                ? collection.SelectedItems?.Contains(view.BindingContext) == true
                : collection.SelectionMode == SelectionMode.Single && Equals(collection.SelectedItem, view.BindingContext));

        /// <summary>The visible elements below the element, list rows and carousel items included.</summary>
        public static IEnumerable<Element> Elements(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var descendant in Elements(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The view of an item of a carousel or collection, made from the item template once
        /// per item.</summary>
        public static View ItemView(ItemsView itemsView, object item)
        {
            if (item == null)
            {
                return null;
            }

            var views = ItemViews.GetOrCreateValue(itemsView);
            if (!views.TryGetValue(item, out var view))
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, itemsView)
                    : itemsView.ItemTemplate;
                view = template?.CreateContent() as View;
                if (view != null)
                {
                    if (view.BindingContext == null)
                    {
                        view.BindingContext = item;
                    }

                    itemsView.AddLogicalChild(view);
                }

                views[item] = view;
            }

            return view;
        }

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ListView listView:
                    if (listView.Header is Element header)
                    {
                        yield return header;
                    }

                    foreach (var cell in ((ITemplatedItemsView<Cell>)listView).TemplatedItems)
                    {
                        yield return cell is ViewCell viewCell ? (Element)viewCell.View : cell;
                    }

                    if (listView.Footer is Element footer)
                    {
                        yield return footer;
                    }

                    break;
                case CarouselView carousel:
                    var view = ItemView(carousel, carousel.CurrentItem);
                    if (view != null)
                    {
                        yield return view;
                    }

                    break;
                case ItemsView itemsView:
                    foreach (var item in itemsView.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        yield return ItemView(itemsView, item);
                    }

                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                    {
                        yield return child;
                    }

                    break;
            }
        }

        /// <summary>The first label of a selected item is marked "(selected)".</summary>
        private static void Visit(Element element, string indent, StringBuilder text)
        {
            var selected = false;
            foreach (var shown in Elements(element))
            {
                if (shown is View view && view.Parent is SelectableItemsView)
                {
                    selected = IsSelected(view);
                }

                var line = TextOf(shown);
                if (!string.IsNullOrWhiteSpace(line))
                {
                    var mark = selected && shown is Label ? " (selected)" : string.Empty;
                    text.AppendLine($"{indent}{line.Replace("\n", " ").Replace("\r", string.Empty).Trim()}{mark}");
                    selected &= mark.Length == 0;
                }
            }
        }

        private static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label when !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text):
                    return $"label: {label.FormattedText?.ToString() ?? label.Text}";
                case Button button when !string.IsNullOrWhiteSpace(button.Text):
                    return $"button: {button.Text}";
                case RadioButton radioButton:
                    return $"radio button: {radioButton.Content}{(radioButton.IsChecked ? " (checked)" : string.Empty)}";
                case Entry entry:
                    return (string.IsNullOrEmpty(entry.Text) ? $"entry: ({entry.Placeholder})" : $"entry: {entry.Text}") + (entry.IsEnabled ? string.Empty : " (disabled)");
                case Picker picker:
                    return $"picker: {PickerText(picker)}";
                case Slider slider:
                    return string.Format(CultureInfo.InvariantCulture, "slider: {0:0.##} ({1:0.##} to {2:0.##})", slider.Value, slider.Minimum, slider.Maximum);
                case Image image when ImageName(image.Source) is string name:
                    return $"image: {name}";
                case ImageButton imageButton when ImageName(imageButton.Source) is string name:
                    return $"image button: {name}";
                case FFImageLoading.Forms.CachedImage cachedImage when ImageName(cachedImage.Source) is string name:
                    return $"image: {name}";
                case WebView webView:
                    return $"web view: {WebViewPage(webView.Source)}";
                case TextCell cell:
                    return $"label: {cell.Text}";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The page a web view loads: a link as it is; HTML source written to a file of the
        /// temporary folder named after its content, so a changed page gets a new file.
        /// </summary>
        private static string WebViewPage(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html when html.Html != null:
                    var path = Path.Combine(Path.GetTempPath(), $"webview-{Device.PlatformServices.GetMD5Hash(html.Html)}.html");
                    if (!File.Exists(path))
                    {
                        File.WriteAllText(path, html.Html);
                    }

                    return path;
                default:
                    return "(empty)";
            }
        }
    }
}
