/*
 * A single bold, word-wrapping black label whose text follows the view's bindable Text property. A
 * page can therefore set or bind Text on the header like any other property.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information.Controls
{
    /// <summary>
    /// The bold title of a topic, shown as the header of its expander.
    /// </summary>
    public class TopicHeaderView : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(TopicHeaderView),
            defaultValue: string.Empty);

        public TopicHeaderView()
        {
            var label = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(0, 8)
            };
            // With source: this, the label binds to the view itself rather than to the inherited
            // BindingContext, so a page's view model does not replace the source.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = label;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
