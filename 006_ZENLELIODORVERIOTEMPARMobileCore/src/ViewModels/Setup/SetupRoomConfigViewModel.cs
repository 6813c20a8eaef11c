/*
 * Drives the room setup step. It owns a RoomEditViewModel for the room fields and saves the room
 * model built from it, and on Android it manages the location-when-in-use permission, which the
 * Bluetooth scanner waits for. OnViewAppearingAsync requests the permission without any alert and
 * starts the scanner once it is granted, while on iOS it starts the scanner without checking.
 * ValidateAsync returns true on other platforms and, on Android, only when the permission ends up
 * granted, after showing a rationale or a denied alert. Both methods share a stored preference
 * flag that marks the permission as permanently denied, and once it is set the app stops asking
 * and only shows the denied message.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using System.Threading.Tasks;

    using Localization.Resx;

    using Models;

    using Service.Bluetooth;
    using Service.Configuration;
    using Service.RoomService;

    using UI.ViewModels.Room;

    using Xamarin.Essentials;

    public class SetupRoomConfigViewModel : SetupStepBaseViewModel
    {
        #region Constants

        /// <summary>
        /// Preference key of the flag that is set once a request is refused while the platform no
        /// longer offers a rationale. While the flag is true, neither permission path requests the
        /// permission again.
        /// </summary>
        private const string PreferenceKeyLocationPermissionPermanentlyDenied =
            "user_denied_location_permission.";

        #endregion

        #region Private Fields

        private readonly IBleScanner _bleScanner;

        private readonly IRoomService _roomService;

        #endregion

        #region Properties

        public string LocButtonNext => Strings.button_next;

        public string LocButtonBack => Strings.button_back;

        public string LocTitle => Strings.setup_step02_title;

        public string LocStepCount => Strings.setup_step02_step_count;

        public RoomEditViewModel? RoomEditViewModel { get; set; }

        #endregion

        #region Constructors

        public SetupRoomConfigViewModel(
            IRoomService roomService,
            IConfigurationService configurationService,
            IBleScanner bleScanner)
        {
            this._roomService = roomService;
            this._bleScanner = bleScanner;
            // The edit view model gets the same room and configuration services, and SaveAsync
            // later takes its room model from it.
            this.RoomEditViewModel = new RoomEditViewModel(roomService, configurationService);
        }

        #endregion

        #region Overridden Methods

        protected override async Task<bool> ValidateAsync()
        {
            // On platforms other than Android, valid stays true without any check.
            bool valid = true;

            if (DevicePlatform.Android == DeviceInfo.Platform)
            {
                PermissionStatus status =
                    await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {
                    bool shouldShowRationale =
                        Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();
                    // The request is repeated only when the platform reports that a rationale
                    // should be shown and the flag is clear. In every other case only the denied
                    // alert appears and status stays not granted, so the step is invalid.
                    if (shouldShowRationale && !Preferences.Get(
                                                 PreferenceKeyLocationPermissionPermanentlyDenied,
                                                 false))
                    {
                        await this.Dialogs.ShowAlert(Strings.android_location_permission_rationale);
                        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        if (PermissionStatus.Granted != status)
                        {
                            // If no rationale is offered after this refusal, the refusal is taken
                            // as permanent and the flag is stored, so later calls skip the request
                            // and show the denied alert.
                            shouldShowRationale =
                                Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();
                            if (!shouldShowRationale)
                            {
                                Preferences.Set(PreferenceKeyLocationPermissionPermanentlyDenied, true);
                            }
                        }
                    }
                    else
                    {
                        await this.Dialogs.ShowAlert(Strings.android_location_permission_denied);
                    }
                }
                else
                {
                    // A granted status clears the flag, so requests resume if the permission is
                    // lost later.
                    Preferences.Set(PreferenceKeyLocationPermissionPermanentlyDenied, false);
                }

                // The result follows the final status: a second request that is granted makes the
                // step valid, and one that is refused leaves it invalid.
                valid = status == PermissionStatus.Granted;
            }

            return valid;
        }

        protected override async Task<bool> SaveAsync()
        {
            // Without an edit view model, roomModel is null and is still passed on; the bool from
            // SaveRoomAsync is the step's save result.
            RoomModel? roomModel = this.RoomEditViewModel?.CreateRoomModel();
            return await this._roomService.SaveRoomAsync(roomModel);
        }

        #endregion

        #region Public Methods

        public override async Task InitializeAsync(object? payload)
        {
            await base.InitializeAsync(payload);
        }

        /// <summary>
        /// Unlike ValidateAsync, this path shows no alert. It requests the permission only when no
        /// rationale is due and the flag is clear.
        /// </summary>
        public override async Task OnViewAppearingAsync()
        {
            if (DevicePlatform.Android == DeviceInfo.Platform)
            {
                PermissionStatus status =
                    await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {
                    bool shouldShowRationale =
                        Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();
                    if (!shouldShowRationale && !Preferences.Get(
                                                  PreferenceKeyLocationPermissionPermanentlyDenied,
                                                  false))
                    {
                        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    }
                }

                // The scanner starts only with a granted status, whether it was already granted or
                // came from the request, and granting also clears the flag.
                if (status == PermissionStatus.Granted)
                {
                    Preferences.Set(PreferenceKeyLocationPermissionPermanentlyDenied, false);
                    await this._bleScanner.StartAsync();
                }
            }
            else if (DevicePlatform.iOS == DeviceInfo.Platform)
            {
                // On iOS the scanner starts with no permission check here, and other platforms
                // start nothing.
                await this._bleScanner.StartAsync();
            }
        }

        public override async Task OnViewDisappearingAsync()
        {
            await base.OnViewDisappearingAsync();
        }

        #endregion
    }
}
