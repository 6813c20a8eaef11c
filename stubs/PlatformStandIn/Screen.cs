// Part of the phone platform stand-in: what the phone's screen shows, as text. A page is written
// with its type and title, the title view, the menu, and the texts of its visible labels,
// buttons, radio buttons and entries; list rows, collection items and the current carousel item are realized as
// a renderer would.
using System.Collections.Generic;
using System.Linq;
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

                var menu = shown.ToolbarItems.Where(x => !string.IsNullOrEmpty(x.Text)).Select(x => x.Text).ToList();
                if (menu.Any())
                {
                    text.AppendLine($"  menu: {string.Join(" | ", menu)}");
                }

                Visit(shown, "  ", text);
            }

            return text.ToString().TrimEnd();
        }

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

        private static void Visit(Element element, string indent, StringBuilder text)
        {
            foreach (var shown in Elements(element))
            {
                var line = TextOf(shown);
                if (!string.IsNullOrWhiteSpace(line))
                {
                    text.AppendLine($"{indent}{line.Replace("\n", " ").Replace("\r", string.Empty).Trim()}");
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
                    return string.IsNullOrEmpty(entry.Text) ? $"entry: ({entry.Placeholder})" : $"entry: {entry.Text}";
                case TextCell cell:
                    return $"label: {cell.Text}";
                default:
                    return null;
            }
        }
    }
}
