/*
 * Code-behind for the login page that sets white status bar text, builds the XAML layout and
 * forwards two tap events to commands on the bound login view model.
 */
using System;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Login
{
    public partial class LoginView : ViewModelContentPage<LoginViewModel>
    {
        public LoginView()
        {
            StatusBarStyle = StatusBarStyle.WhiteText;
            InitializeComponent();
        }

        /// <summary>
        /// If BindingContext is missing or is not a LoginViewModel, the tap does nothing.
        /// </summary>
        private void OrderSensorsLabelOnTapped(object sender, EventArgs e)
        {
            (BindingContext as LoginViewModel)?.CmdOrderSensors.Execute(null);
        }

        /// <summary>
        /// The email command gets a null parameter.
        /// </summary>
        private void ContactByEmailOnTapped(object sender, EventArgs e)
        {
            (BindingContext as LoginViewModel)?.CmdContactByEmail.Execute(null);
        }
    }
}
