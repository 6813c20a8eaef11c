/*
 * Entry whose constructor installs a style whose Disabled visual state sets the text color to
 * black, so a disabled entry shows black text.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
            var disabledState = new VisualState
            {
                Name = "Disabled",
                Setters =
                        {
                            new Setter { Property = Entry.TextColorProperty, Value = Color.Black},
                        }
            };
            var disabledGroup = new VisualStateGroup();
            disabledGroup.States.Add(disabledState);
            var groups = new VisualStateGroupList();
            groups.Add(disabledGroup);

            var style = new Style(typeof(Entry));
            style.Setters.Add(VisualStateManager.VisualStateGroupsProperty, groups);
            // Assigning Style replaces any style set earlier, and a Style assigned later, for
            // example in XAML, replaces this one and drops the Disabled state.
            this.Style = style;
        }
    }
}
