// Stand-in for the phone platform that runs the app (what Xamarin.Forms' Android renderers do, and
// no more): it installs the platform services, runs the main thread, sends Appearing and
// Disappearing as pages are set, pushed and popped (normal and modal), answers alerts and action
// sheets through the dialog queue of the Acr.UserDialogs stand-in, and writes each page that
// appears to standard output, laid out at the phone's screen size as the renderers lay out what
// they show. Tap, Type, Pick, Slide, Drag, Pull, Back, Home and Resume are the user's touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PlatformStandIn
{
    public static class Phone
    {
        private static readonly object Subscriber = new object();
        private static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();

        private static long _touchId;

        public static MainLoop MainLoop { get; private set; }

        /// <summary>
        /// Installs the platform with a new main loop and the app's settings wiped, as on a fresh
        /// install. Call it before the Application is created.
        /// </summary>
        public static void Start()
        {
            MainLoop?.Quit();
            MainLoop = new MainLoop();
            Device.PlatformServices = new PlatformServices(MainLoop);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Xamarin.Essentials.AppData.Clear();

            // The app's documents folder, which the phone gives every app.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
            DialogAnswers.Clear();

            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title} {alert.Message} [{alert.Accept}] [{alert.Cancel}]".Replace(" []", string.Empty).Replace("  ", " "));
                var accepted = alert.Accept != null && DialogAnswers.Next() == alert.Accept;
                Console.WriteLine($"[tap] {(accepted ? alert.Accept : alert.Cancel)}");
                alert.SetResult(accepted);
            });
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                var choices = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Where(x => x != null).ToList();
                Console.WriteLine($"[action sheet] {sheet.Title} [{string.Join("] [", choices.Append(sheet.Cancel))}]");
                var answer = DialogAnswers.Next();
                answer = choices.Contains(answer) ? answer : sheet.Cancel;
                Console.WriteLine($"[tap] {answer}");
                sheet.SetResult(answer);
            });
        }

        /// <summary>Runs the main loop on the calling thread until the app quits.</summary>
        public static void Run() => MainLoop.Run();

        /// <summary>Runs the main loop on a thread of its own.</summary>
        public static void RunInBackground()
        {
            var started = new ManualResetEventSlim();
            new Thread(() =>
            {
                MainLoop.Post(_ => started.Set(), null);
                MainLoop.Run();
            }) { IsBackground = true, Name = "main" }.Start();
            started.Wait();
        }

        /// <summary>Runs the work on the main thread, as an event of the phone would.</summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var result = new TaskCompletionSource<T>();
            MainLoop.Post(async _ =>
            {
                try
                {
                    result.SetResult(await work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            }, null);
            return result.Task;
        }

        public static Task InvokeAsync(Action work) => InvokeAsync(() =>
        {
            work();
            return Task.FromResult(true);
        });

        /// <summary>
        /// Shows the app on the screen: from now on pages appear and disappear as they are set,
        /// pushed and popped.
        /// </summary>
        public static void Show(Application app)
        {
            app.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    app.MainPage?.SendDisappearing();
                }
            };
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Appear(app.MainPage);
                }
            };
            app.ModalPushing += (sender, e) => Screen.TopPage?.SendDisappearing();
            app.ModalPushed += (sender, e) => Appear(e.Modal);
            app.ModalPopped += (sender, e) =>
            {
                e.Modal.SendDisappearing();
                Appear(Screen.TopPage);
            };
            Appear(app.MainPage);
        }

        /// <summary>What the screen shows now.</summary>
        public static string ScreenText() => Screen.Describe(Screen.TopPage);

        /// <summary>
        /// Taps the menu item (by its text, or its icon's name), button, radio button or tappable
        /// text that shows the text; a tap on a list row or collection item that has no gesture of
        /// its own selects it.
        /// </summary>
        public static void Tap(string text)
        {
            var page = Screen.TopPage;
            var menuItem = page.ToolbarItems.FirstOrDefault(x => Screen.MenuText(x) == text || Screen.MenuText(x) == $"[{text}]");
            if (menuItem != null)
            {
                ((IMenuItemController)menuItem).Activate();
                return;
            }

            var element = Showing(text);
            switch (element)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return;
                case RadioButton radioButton:
                    radioButton.IsChecked = true;
                    return;
            }

            for (var current = element; current != null; current = current.Parent)
            {
                if (current is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }

                if (current is View itemView && itemView.Parent is SelectableItemsView collection)
                {
                    Select(collection, itemView.BindingContext);
                    return;
                }

                if (current.Parent is ListView listView && current is Cell cell)
                {
                    listView.NotifyRowTapped(((ITemplatedItemsView<Cell>)listView).TemplatedItems.IndexOf(cell), cell);
                    return;
                }
            }

            throw new InvalidOperationException($"\"{text}\" is not tappable.");
        }

        /// <summary>A tap on an item selects it, or with multiple selection toggles it.</summary>
        private static void Select(SelectableItemsView collection, object item)
        {
            if (collection.SelectionMode == SelectionMode.Multiple)
            {
                if (!collection.SelectedItems.Remove(item))
                {
                    collection.SelectedItems.Add(item);
                }
            }
            else if (collection.SelectionMode == SelectionMode.Single)
            {
                collection.SelectedItem = item;
            }
        }

        /// <summary>
        /// Types the text into the entry that shows the field's text or placeholder, or, for a
        /// number N, into the N-th entry of the screen. A disabled entry takes no typing.
        /// </summary>
        public static void Type(string field, string text)
        {
            var entry = Find<Entry>(field, x => x.Text == field || x.Placeholder == field);
            if (!entry.IsEnabled)
            {
                throw new InvalidOperationException($"The entry \"{field}\" is disabled.");
            }

            entry.Text = text;
        }

        /// <summary>
        /// Opens the picker that shows the field (its selected item or title), or for a number N
        /// the N-th picker of the screen, and chooses the item that shows the text.
        /// </summary>
        public static void Pick(string field, string item)
        {
            var picker = Find<Picker>(field, x => Screen.PickerText(x) == field || Screen.PickerText(x) == $"({field})");
            var index = picker.Items.IndexOf(item);
            if (!picker.IsEnabled || index < 0)
            {
                throw new InvalidOperationException($"The picker \"{field}\" offers no \"{item}\": {string.Join(", ", picker.Items)}.");
            }

            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
        }

        /// <summary>Moves the N-th slider of the screen to the value, within its range.</summary>
        public static void Slide(string place, string value)
        {
            var slider = Find<Slider>(place, x => false);
            if (!slider.IsEnabled || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                throw new InvalidOperationException($"The slider {place} cannot be set to \"{value}\".");
            }

            ((IElementController)slider).SetValueFromRenderer(Slider.ValueProperty, number);
        }

        /// <summary>The visible control of the screen that shows the field, else the N-th one.</summary>
        private static T Find<T>(string field, Func<T, bool> shows) where T : View
        {
            var controls = Screen.Elements(Screen.TopPage).OfType<T>().ToList();
            return controls.FirstOrDefault(shows)
                ?? (int.TryParse(field, out var place) && place >= 1 && place <= controls.Count ? controls[place - 1] : null)
                ?? throw new InvalidOperationException($"No {typeof(T).Name.ToLowerInvariant()} shows \"{field}\".");
        }

        /// <summary>Pulls the list of the screen down, which refreshes it.</summary>
        public static void Pull()
        {
            var listView = Screen.Elements(Screen.TopPage).OfType<ListView>().FirstOrDefault(x => x.IsPullToRefreshEnabled)
                ?? throw new InvalidOperationException("Nothing on the screen refreshes when pulled.");
            ((IListViewController)listView).SendRefreshing();
        }

        /// <summary>The back key: closes the top modal page, else goes back one page.</summary>
        public static async Task BackAsync()
        {
            var mainPage = Application.Current.MainPage;
            if (mainPage.Navigation.ModalStack.Any())
            {
                await mainPage.Navigation.PopModalAsync();
            }
            else if (mainPage is NavigationPage navigationPage && navigationPage.StackDepth > 1)
            {
                await navigationPage.PopAsync();
            }
        }

        /// <summary>
        /// Drags the view that shows the text by dx,dy times its own size with one finger, as the
        /// platform part of its touch effect (an effect with OnTouchAction(Element, args)) reports
        /// it: pressed at the view's centre, moved by the offset, released.
        /// </summary>
        public static void Drag(string text, string offset)
        {
            var element = Showing(text);
            var factors = offset.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            for (var current = element; current != null; current = current.Parent)
            {
                var effect = (current as View)?.Effects.FirstOrDefault(x => x.GetType().GetMethod("OnTouchAction") != null);
                if (effect == null)
                {
                    continue;
                }

                var view = (View)current;
                if (view.Width <= 0 || view.Height <= 0 || factors.Length != 2)
                {
                    throw new InvalidOperationException($"\"{text}\" cannot be dragged by {offset}.");
                }

                var onTouchAction = effect.GetType().GetMethod("OnTouchAction");
                var arguments = onTouchAction.GetParameters()[1].ParameterType.GetConstructors().Single(x => x.GetParameters().Length == 4);
                var actionType = arguments.GetParameters()[1].ParameterType;
                var id = Interlocked.Increment(ref _touchId);
                var pressed = new Point(view.Width / 2, view.Height / 2);
                var moved = pressed.Offset(factors[0] * view.Width, factors[1] * view.Height);
                foreach (var (action, point) in new[] { ("Pressed", pressed), ("Moved", moved), ("Released", moved) })
                {
                    var touch = arguments.Invoke(new object[] { id, Enum.Parse(actionType, action), point, action != "Released" });
                    onTouchAction.Invoke(effect, new object[] { view, touch });
                }

                return;
            }

            throw new InvalidOperationException($"\"{text}\" cannot be dragged.");
        }

        /// <summary>The home key: the app goes to the background and sleeps.</summary>
        public static void Home()
        {
            Console.WriteLine("[home]");
            Application.Current.SendSleep();
        }

        /// <summary>The user comes back to the app: it resumes and the screen shows again.</summary>
        public static void Resume()
        {
            Application.Current.SendResume();
            Console.WriteLine(ScreenText());
        }

        /// <summary>The first element of the screen that shows the text.</summary>
        private static Element Showing(string text) =>
            Screen.Elements(Screen.TopPage).FirstOrDefault(x => Shows(x, text))
                ?? throw new InvalidOperationException($"Nothing on the screen shows \"{text}\".");

        private static bool Shows(Element element, string text)
        {
            switch (element)
            {
                case Button button:
                    return button.Text == text;
                case RadioButton radioButton:
                    return radioButton.Content as string == text;
                case Label label:
                    return (label.FormattedText?.ToString() ?? label.Text) == text;
                default:
                    return false;
            }
        }

        private static void Appear(Page page)
        {
            if (page == null)
            {
                return;
            }

            if (page is NavigationPage navigationPage && Hook(navigationPage))
            {
                navigationPage.Pushed += (sender, e) =>
                {
                    var stack = navigationPage.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Appear(e.Page);
                };
                navigationPage.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    Appear(navigationPage.CurrentPage);
                };
            }

            var shown = page is NavigationPage container ? container.CurrentPage : page;
            EnablePlatform(page);
            if (Hook(shown))
            {
                shown.DescendantAdded += (sender, e) => EnablePlatform(e.Element);
            }

            page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            foreach (var carousel in Screen.Elements(shown).OfType<CarouselView>())
            {
                LayOut(carousel, Screen.ItemView(carousel, carousel.CurrentItem));
            }

            page.SendAppearing();
            foreach (var carousel in Screen.Elements(shown).OfType<CarouselView>().Where(Hook))
            {
                carousel.CurrentItemChanged += (sender, e) => ShowCarouselItem(carousel, e.PreviousItem, e.CurrentItem);
            }

            Console.WriteLine(Screen.Describe(page));
        }

        /// <summary>
        /// As the carousel scrolls to the new item, both views are visible, in the carousel's order
        /// as the renderer lists them, while the position changes; then the new item's view is the
        /// one shown.
        /// </summary>
        private static void ShowCarouselItem(CarouselView carousel, object previousItem, object currentItem)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var visibleViews = new[] { previousItem, currentItem }
                .OrderBy(items.IndexOf)
                .Select(item => Screen.ItemView(carousel, item))
                .Where(view => view != null)
                .ToList();
            visibleViews.ForEach(view => LayOut(carousel, view));
            carousel.VisibleViews.Clear();
            visibleViews.ForEach(carousel.VisibleViews.Add);
            carousel.Position = Math.Max(0, items.IndexOf(currentItem));
            carousel.VisibleViews.Clear();
            var currentView = Screen.ItemView(carousel, currentItem);
            if (currentView != null)
            {
                carousel.VisibleViews.Add(currentView);
            }

            Console.WriteLine(Screen.Describe(Screen.TopPage));
        }

        /// <summary>
        /// A renderer is made for each element shown, and marks it platform-enabled: until then a
        /// page keeps its alerts and action sheets pending, and a layout does not lay out its
        /// children.
        /// </summary>
        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }

        /// <summary>The carousel's renderer lays out an item's view at the carousel's size.</summary>
        private static void LayOut(CarouselView carousel, View itemView)
        {
            if (itemView != null)
            {
                EnablePlatform(itemView);
                itemView.Layout(new Rectangle(0, 0, carousel.Width, carousel.Height));
            }
        }

        /// <summary>True the first time for an element, so handlers are attached once.</summary>
        private static bool Hook(Element element)
        {
            if (Hooked.TryGetValue(element, out _))
            {
                return false;
            }

            Hooked.Add(element, null);
            return true;
        }
    }
}
