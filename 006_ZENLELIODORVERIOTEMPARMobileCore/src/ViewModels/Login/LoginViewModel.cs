/*
 * Drives the sign-in screen: localised texts for the view, and commands to log in, register, skip
 * or open the sensor shop. Login and register share SignInAsync, which shows a loading dialog
 * while the auth service call runs. It then either alerts the failure text or saves the returned
 * user id and restarts navigation with Navigation.InitializeAsync. Skip never touches the user
 * service; it chooses the next screen from the room that the room service returns.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.UserService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login
{
    /// <summary>
    /// Start screen without a user: sign in or register through the identity service, or go on
    /// without an account. A stored user lets the navigation pick the next screen.
    /// </summary>
    public class LoginViewModel : ViewModel
    {
        private readonly IAuthService _authService;
        private readonly IUserService _userService;
        private readonly IRoomService _roomService;
        private readonly IConfigurationService _configurationService;

        private RelayCommand _cmdLogin;
        private RelayCommand _cmdRegister;
        private RelayCommand _cmdSkip;
        private RelayCommand _cmdOrderSensors;

        public LoginViewModel(IAuthService authService, IUserService userService, IRoomService roomService, IConfigurationService configurationService)
        {
            _authService = authService;
            _userService = userService;
            _roomService = roomService;
            _configurationService = configurationService;
        }

        public string LocTitle => Strings.signin_login_title;

        public string LocText1 => Strings.setup_step01_text1;

        public string LocText2 => Strings.setup_step01_text2;

        public string LocText3 => Strings.setup_step01_text3;

        public string LocOrderSensorsCaption => Strings.setup_step01_link_order_sensors_caption;

        public string LocOrderSensors => Strings.setup_step01_link_order_sensors;

        public string LocEmailContactCaption => Strings.setup_step01_link_contact_email_caption;

        public string LocEmailContact => Strings.setup_step01_link_contact_email;

        public string LocLoginButton => Strings.signin_login_button;

        public string LocRegistrationButton => Strings.signin_registration_button;

        public string LocSkipButton => Strings.signin_skip_button;

        /// <summary>
        /// LoginAsync and RegisterAsync are passed as method groups, so one flow serves both; only
        /// the progress and failure texts differ.
        /// </summary>
        public ICommand CmdLogin => _cmdLogin ?? (_cmdLogin = new RelayCommand(async () =>
            await SignInAsync(_authService.LoginAsync, Strings.login_login_in_progress, Strings.login_login_failed)));

        public ICommand CmdRegister => _cmdRegister ?? (_cmdRegister = new RelayCommand(async () =>
            await SignInAsync(_authService.RegisterAsync, Strings.login_registration_in_progress, Strings.login_registration_failed)));

        /// <summary>
        /// Goes on without storing a user: to the dashboard when the room is set up, else to the
        /// room setup.
        /// </summary>
        public ICommand CmdSkip => _cmdSkip ?? (_cmdSkip = new RelayCommand(async () =>
        {
            var room = await _roomService.GetRoomAsync();
            // A missing room and an incomplete room both lead to the room setup.
            if (room != null && room.IsConfigurationComplete())
            {
                await Navigation.NavigateToAsync<DashboardViewModel>();
            }
            else
            {
                // Setup opens in Room mode through the Args instance built for it.
                await Navigation.NavigateToAsync<SetupViewModel>(SetupViewModel.Args.CreateInstance(SetupViewModel.SetupMode.Room));
            }
        }));

        /// <summary>
        /// The shop address is read from the configuration each time the command runs.
        /// </summary>
        public ICommand CmdOrderSensors => _cmdOrderSensors ?? (_cmdOrderSensors = new RelayCommand(() =>
            Device.OpenUri(new Uri(_configurationService.ZenlelioShopUrl))));

        /// <summary>
        /// An empty user id means the sign-in failed or was cancelled; the login screen stays.
        /// </summary>
        private async Task SignInAsync(Func<Task<string>> signIn, string progressText, string failedText)
        {
            // The loading dialog is shown before the await so that it covers the whole sign-in
            // call.
            UserDialogs.Instance.ShowLoading(progressText);
            var userId = await signIn();
            UserDialogs.Instance.HideLoading();

            if (string.IsNullOrEmpty(userId))
            {
                // Nothing is saved on this path, so a later attempt starts from the same state.
                await Dialogs.ShowAlert(failedText);
            }
            else
            {
                // The user is saved first, so it is stored by the time InitializeAsync picks the
                // next screen.
                await _userService.SaveUserAsync(new UserModel(userId));
                await Navigation.InitializeAsync();
            }
        }
    }
}
