// Stand-in for Xamarin.CommunityToolkit (not served here): the command, collection, toast and
// expander members the app calls, and the toolkit's XAML namespace.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>Runs an asynchronous function as a command.</summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public AsyncCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public Task ExecuteAsync() => _execute();

        public async void Execute(object parameter) => await ExecuteAsync();
    }

    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>Adds the items and raises one collection change.</summary>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            // The toolkit rejects modes other than Add and Reset and raises nothing when no items
            // are added. This stub treats every other mode as Reset and raises its events even for
            // an empty collection.
            var added = new List<T>(collection);
            foreach (var item in added)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(notificationMode == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, Count - added.Count)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class PageExtensions
    {
        /// <summary>The phone shows the toast for a moment; here it is written to standard output.</summary>
        public static Task DisplayToastAsync(this Page page, string message)
        {
            Console.WriteLine($"[toast] {message}");
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>A header that shows the content made from ContentTemplate while expanded; a tap
    /// on the header toggles it.</summary>
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: Rebuild);

        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), propertyChanged: Rebuild);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: Rebuild);

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private static void Rebuild(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            var layout = new StackLayout { Spacing = 0 };
            if (expander.Header != null)
            {
                // The toolkit's Expander removes only its own tap recognizer, but this clears all
                // of the header's recognizers, so one added elsewhere is lost at each rebuild.
                expander.Header.GestureRecognizers.Clear();
                expander.Header.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => expander.IsExpanded = !expander.IsExpanded)
                });
                layout.Children.Add(expander.Header);
            }

            if (expander.IsExpanded && expander.ContentTemplate?.CreateContent() is View content)
            {
                layout.Children.Add(content);
            }

            expander.Content = layout;
        }
    }
}
