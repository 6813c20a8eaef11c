/*
 * Code-behind for a chart dialog view: when a radio button becomes checked, its value is parsed as
 * a range type and passed to the bound ChartDialogViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartDialogView : ContentView
    {
        public ChartDialogView()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {

        }

        private void RadioButtonOnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Reacts only to the button being checked, not the one being unchecked.
            if (e.Value && sender is RadioButton radioButton)
            {
                if (BindingContext is ChartDialogViewModel viewModel)
                {
                    // A null or non-string Value falls back to "1"; a non-numeric string makes
                    // int.Parse throw.
                    var rangeType = int.Parse(radioButton.Value as string ?? "1");
                    viewModel.UpdateRange(rangeType);
                }
            }
        }
    }
}
