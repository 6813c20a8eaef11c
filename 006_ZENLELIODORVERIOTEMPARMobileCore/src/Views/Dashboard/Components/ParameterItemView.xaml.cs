/*
 * Displays one dashboard parameter as an icon, a value, a unit and a chart. Each bindable property
 * pushes its new value into a named XAML element through a static change callback. The value and
 * its two optional bounds share one evaluation step. Whenever any of the three changes, the value
 * string is parsed, and the value and unit labels are recoloured together when it falls outside
 * the bounds. A tap runs the bound command.
 */
using System;
using System.Windows.Input;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterItemView : ContentView
    {
        /// <summary>
        /// Normal colour of the value and unit labels; the warning colour below replaces it on both
        /// labels together, so they never show different colours.
        /// </summary>
        private static readonly Color TextColor = Color.FromHex("#000000");
        private static readonly Color TextColorWarning = Color.FromHex("#FFBA25");

        public static readonly BindableProperty DebugNameProperty = BindableProperty.Create(
            nameof(DebugName),
            typeof(string),
            typeof(ParameterItemView));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon),
            typeof(string),
            typeof(ParameterItemView),
            propertyChanged: IconPropertyChanged);
        /// <summary>
        /// Defaults to an empty string, so the callback does not run until a value is first
        /// assigned and the label keeps its XAML text until then.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value), typeof(string),
            typeof(ParameterItemView), 
            string.Empty,
            propertyChanged: ValuePropertyChanged);
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(
            nameof(Unit), typeof(string), 
            typeof(ParameterItemView), 
            string.Empty,
            propertyChanged: UnitPropertyChanged);
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(
            nameof(Chart), 
            typeof(Chart), 
            typeof(ParameterItemView), 
            null,
            propertyChanged: ChartPropertyChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), 
            typeof(ICommand), 
            typeof(ParameterItemView),
            propertyChanged: CommandPropertyChanged);
        
        /// <summary>
        /// Both bounds share one callback, so changing either one re-evaluates the current value at
        /// once; null means that side has no limit.
        /// </summary>
        public static readonly BindableProperty ValueBoundaryMinProperty = BindableProperty.Create(
            nameof(ValueBoundaryMin),
            typeof(double?),
            typeof(ParameterItemView),
            null,
            propertyChanged: ValueBoundaryPropertyChanged);
        
        public static readonly BindableProperty ValueBoundaryMaxProperty = BindableProperty.Create(
            nameof(ValueBoundaryMax),
            typeof(double?),
            typeof(ParameterItemView),
            null,
            propertyChanged: ValueBoundaryPropertyChanged);


        public ParameterItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the string into the icon element's source; a value that is not a string sets the
        /// source to null.
        /// </summary>
        private static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ParameterItemView)bindable)._svgIcon.Source = newValue as string;
        }

        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value fails the pattern, so the label keeps its previous text and
            // colours.
            if (bindable is ParameterItemView view && newValue is string value)
            {
                view._labelParameterValue.Text = value;
                EvalValueBoundaries(view);
            }
        }

        private static void ValueBoundaryPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ParameterItemView view)
            {
                EvalValueBoundaries(view);
            }
        }

        /// <summary>
        /// Bounds are strict: with min 10 and max 50, "10" and "50" stay normal while "9.5" and
        /// "55" get the warning colour. If the text does not parse, for example an empty string,
        /// the colours are left as they were rather than reset.
        /// </summary>
        private static void EvalValueBoundaries(ParameterItemView view)
        {
            if (view != null)
            {
                // Parsing follows the current culture, so the value string's decimal separator
                // must match it.
                if (double.TryParse(view.Value, out var value))
                {
                    // A missing bound is skipped, so with only a maximum of 50 set, a value of
                    // -100 stays normal.
                    if (view.ValueBoundaryMin.HasValue && value < view.ValueBoundaryMin)
                    {
                        view._labelParameterValue.TextColor = TextColorWarning;
                        view._labelParameterUnit.TextColor = TextColorWarning;
                    }
                    else if (view.ValueBoundaryMax.HasValue && view.ValueBoundaryMax < value)
                    {
                        view._labelParameterValue.TextColor = TextColorWarning;
                        view._labelParameterUnit.TextColor = TextColorWarning;
                    }
                    else
                    {
                        // Reached when the value is inside both bounds, which also clears a
                        // warning colour left by an earlier value.
                        view._labelParameterValue.TextColor = TextColor;
                        view._labelParameterUnit.TextColor = TextColor;
                    }
                }
            }
        }

        /// <summary>
        /// Unit text plays no part in the colour evaluation; only the value and the bounds do.
        /// </summary>
        private static void UnitPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ParameterItemView)bindable)._labelParameterUnit.Text = newValue as string;
        }

        private static void ChartPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ParameterItemView) bindable)._chartView.Chart = newValue as Chart;
        }

        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ParameterItemView) bindable).Command = newValue as ICommand;
        }

        public string DebugName
        {
            get => (string)GetValue(DebugNameProperty);
            set => SetValue(DebugNameProperty, value);
        }
        
        public string Icon
        {
            get => (string) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        
        public string Value
        {
            get => (string) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        
        public double? ValueBoundaryMin
        {
            get => (double?) GetValue(ValueBoundaryMinProperty);
            set => SetValue(ValueBoundaryMinProperty, value);
        }

        
        public double? ValueBoundaryMax
        {
            get => (double?) GetValue(ValueBoundaryMaxProperty);
            set => SetValue(ValueBoundaryMaxProperty, value);
        }

        public string Unit
        {
            get => (string) GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public Chart Chart
        {
            get => (Chart) GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Reads the command once into a local so CanExecute and Execute act on the same
            // instance; both receive a null parameter, and nothing runs when CanExecute returns
            // false.
            var command = Command;
            if (command != null && command.CanExecute(default))
            {
                command.Execute(default);
            }
        }
    }
}
