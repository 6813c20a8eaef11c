/*
 * Lets a ListView run a bound ICommand with the tapped item. Setting the attached property calls
 * OnItemTappedCommandChanged, which hooks the one static OnItemTapped handler to the list. On each
 * tap, the handler reads the command back from the list that raised the event and runs it with the
 * item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Behaviors
{
    /// <summary>
    /// Attached command that a ListView runs with the tapped item.
    /// </summary>
    public static class ItemTappedCommandListView
    {
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.CreateAttached(
            "ItemTappedCommand",
            typeof(ICommand),
            typeof(ItemTappedCommandListView),
            null,
            propertyChanged: OnItemTappedCommandChanged);

        public static ICommand GetItemTappedCommand(BindableObject bindable) =>
            (ICommand)bindable.GetValue(ItemTappedCommandProperty);

        public static void SetItemTappedCommand(BindableObject bindable, ICommand value) =>
            bindable.SetValue(ItemTappedCommandProperty, value);

        private static void OnItemTappedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a ListView is wired; on any other bindable object the value is stored but has
            // no effect.
            if (bindable is ListView listView)
            {
                // Removed before it is added, so the handler runs once however often the command
                // changes.
                listView.ItemTapped -= OnItemTapped;
                // Setting the command to null leaves the handler detached, so taps do nothing.
                if (newValue != null)
                {
                    listView.ItemTapped += OnItemTapped;
                }
            }
        }

        private static void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The handler is static and shared by every list, so it looks up the command on the
            // sender at tap time.
            var command = GetItemTappedCommand((ListView)sender);
            if (command != null && command.CanExecute(e.Item))
            {
                command.Execute(e.Item);
            }
        }
    }
}
