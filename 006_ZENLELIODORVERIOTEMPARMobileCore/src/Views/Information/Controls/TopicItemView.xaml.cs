using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicItemView : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(TopicItemView),
            defaultValue: string.Empty,
            propertyChanged: TextPropertyChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value fails this pattern check, so the label keeps whatever text it showed
            // before.
            if (newValue is string stringValue)
            {
                var infoItemView = (TopicItemView)bindable;
                var str = stringValue;
                // Only non-empty text gets the trailing break that spaces entries apart; an empty
                // value clears the label with no blank line, e.g. "Keep dry" shows as "Keep dry"
                // plus one newline.
                if (!string.IsNullOrEmpty(stringValue))
                {
                    str = stringValue + Environment.NewLine;
                }

                infoItemView._textLabel.Text = str;
            }
        }
        
        public TopicItemView()
        {
            InitializeComponent();
        }
    }
}
