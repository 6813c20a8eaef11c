/*
 * Drives a room's settings screen that switches between a read-only summary and an edit form, both
 * bound to one RoomSummaryViewModel instance. InitializeAsync copies a RoomModel from the
 * navigation Args into that shared instance and then sets the mode. CmdSave either enters edit
 * mode, or copies the edited values back into the same RoomModel and saves it through
 * IRoomService. Leaving edit mode rebuilds the summary rows. The sensor list is reread from the
 * room each time the view appears, and the sensor commands navigate to the setup and sensor
 * screens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room
{
    public class RoomConfigurationViewModel : ViewModel
    {
        private readonly IConfigurationService _configurationService;
        private readonly IRoomService          _roomService;

        private RelayCommand               _cmdSave;
        private RelayCommand               _cmdAddSensor;
        private RelayCommand<SensorModel>  _cmdSensorSelected;
        private bool?                      _isEditMode;
        /// <summary>
        /// Set only by InitializeAsync from Args. CmdSave writes edits into this same object, and
        /// OnViewAppearingAsync and CmdSensorSelected read it, so InitializeAsync with Args must
        /// run first.
        /// </summary>
        private RoomModel                  _roomModel;
        private List<SensorModel>          _sensors = new List<SensorModel>();

        public RoomConfigurationViewModel(IRoomService roomService, IConfigurationService configurationService)
        {
            _roomService          = roomService;
            _configurationService = configurationService;

            SummaryViewModel      = new RoomSummaryViewModel(roomService, configurationService);
        }

        /// <summary>
        /// Returns the same object as SummaryViewModel, since RoomSummaryViewModel derives from
        /// RoomEditViewModel. The values typed in the edit view are therefore the ones the summary
        /// later shows and CmdSave reads.
        /// </summary>
        public               RoomEditViewModel    EditViewModel => SummaryViewModel;
        public RoomSummaryViewModel SummaryViewModel { get; }

        /// <summary>
        /// Null means neither view is shown, because ShowEditView needs true and ShowSummaryView
        /// needs false.
        /// </summary>
        public bool? IsEditMode
        {
            get => _isEditMode;
            set
            {
                _isEditMode = value;

                RaisePropertyChanged("IsEditMode");
                RaisePropertyChanged("ShowEditView");
                RaisePropertyChanged("ShowSummaryView");

                // Any assignment of false, even when it was already false, rebuilds the summary
                // rows from the values just edited or loaded. True and null leave the rows as they
                // are.
                if (_isEditMode.HasValue && !_isEditMode.Value)
                {
                    SummaryViewModel.UpdateSummary();
                }
            }
        }
        
        public bool ShowEditView    => IsEditMode.GetValueOrDefault();
        /// <summary>
        /// Lifted negation keeps null as null, so for IsEditMode null this is
        /// (!null).GetValueOrDefault() = false; for false it gives true.
        /// </summary>
        public bool ShowSummaryView => (!IsEditMode).GetValueOrDefault();

        /// <summary>
        /// Created once on first read and cached in _cmdSave. In edit mode it saves; in summary
        /// mode, or when IsEditMode is null, it only switches to edit mode.
        /// </summary>
        public ICommand CmdSave => _cmdSave ?? (_cmdSave = new RelayCommand(async () =>
        {
            if (IsEditMode.HasValue && IsEditMode.Value)
            {
                var saved = false;
                try
                {
                    _roomModel.Description                = SummaryViewModel.RoomDescription;
                    _roomModel.TemperatureUnit            = SummaryViewModel.TemperatureUnit;
                    // Temperature limits are taken from the pickers' ValueC, whatever DisplayUnit
                    // the pickers show.
                    _roomModel.TemperatureLimitMin        = SummaryViewModel.TemperatureLimitMinPicker.SelectedItem.ValueC;
                    _roomModel.TemperatureLimitMax        = SummaryViewModel.TemperatureLimitMaxPicker.SelectedItem.ValueC;
                    _roomModel.HumidityLimitMin           = SummaryViewModel.HumidityLimitMinPicker.Value;
                    _roomModel.HumidityLimitMax           = SummaryViewModel.HumidityLimitMaxPicker.Value;
                    // A null optional limit leaves the room's stored value unchanged instead of
                    // clearing it.
                    if (SummaryViewModel.TemperatureGradientLimit.HasValue)
                    {
                        _roomModel.TemperatureGradientLimit = SummaryViewModel.TemperatureGradientLimit.Value;
                    }
                    if (SummaryViewModel.TemperatureVelocityPerHourLimit.HasValue)
                    {
                        _roomModel.TemperatureVelocityPerHourLimit = SummaryViewModel.TemperatureVelocityPerHourLimit.Value;
                    }
                    if (SummaryViewModel.TemperatureVelocityPerDayLimit.HasValue)
                    {
                        _roomModel.TemperatureVelocityPerDayLimit = SummaryViewModel.TemperatureVelocityPerDayLimit.Value;
                    }
                    
                    // The screen goes back to summary mode only when the room was saved; else it
                    // stays in edit mode and says so.
                    saved = await _roomService.SaveRoomAsync(_roomModel);
                }
                catch (Exception)
                {
                    
                }

                // saved stays false when SaveRoomAsync returns false or when any step in the try
                // block throws, since the catch leaves it untouched. Both cases show the alert and
                // keep edit mode.
                if (saved)
                {
                    IsEditMode = false;
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Failed to save to database");
                }
            }
            else
            {
                IsEditMode = true;
            }
        }));

        public ICommand CmdAddSensor => _cmdAddSensor ?? (_cmdAddSensor = new RelayCommand(async () =>
        {
            // Opens the setup flow in sensor mode; the current room isn't passed in Args.
            SetupViewModel.Args args = SetupViewModel.Args.CreateInstance(SetupViewModel.SetupMode.Sensor);
            await Navigation.NavigateToAsync<SetupViewModel>(args);
        }));

        public ICommand CmdSensorSelected => _cmdSensorSelected ?? (_cmdSensorSelected = new RelayCommand<SensorModel>(async (sensorModel) =>
        {
            // Nothing happens when no room is loaded or the tapped item is null.
            if (_roomModel != null && sensorModel != null)
            {
                SensorConfigurationViewModel.Args args = SensorConfigurationViewModel.Args.CreateInstance(_roomModel, sensorModel, false);
                await Navigation.NavigateToAsync<SensorConfigurationViewModel>(args);
            }
        }));

        public List<SensorModel> Sensors
        {
            get => _sensors;
            set
            {
                _sensors = value;
                RaisePropertyChanged("Sensors");
            }
        }

        public override async System.Threading.Tasks.Task InitializeAsync(object payload)
        {
            await base.InitializeAsync(payload);

            // Any other payload type leaves the room and the view values as they were.
            if (payload is Args   args)
            {
                _roomModel                                 = args.RoomModel;
                // A room without a sensor list gets an empty list, so bindings never see null.
                Sensors                                    = _roomModel.Sensors ?? new List<SensorModel>();
                SummaryViewModel.RoomDescription           = _roomModel.Description;
                SummaryViewModel.TemperatureUnit           = _roomModel.TemperatureUnit;
                SummaryViewModel.TemperatureLimitMinPicker.SetValue(_roomModel.TemperatureLimitMin);
                SummaryViewModel.TemperatureLimitMaxPicker.SetValue(_roomModel.TemperatureLimitMax);
                SummaryViewModel.HumidityLimitMinPicker.SetValue(_roomModel.HumidityLimitMin);
                SummaryViewModel.HumidityLimitMaxPicker.SetValue(_roomModel.HumidityLimitMax);
                SummaryViewModel.TemperatureGradientLimit = _roomModel.TemperatureGradientLimit;
                SummaryViewModel.TemperatureVelocityPerHourLimit = _roomModel.TemperatureVelocityPerHourLimit;
                SummaryViewModel.TemperatureVelocityPerDayLimit = _roomModel.TemperatureVelocityPerDayLimit;
                // Set after all values are loaded: assigning false here triggers UpdateSummary,
                // which reads the fields filled above. Setting it earlier would build the rows
                // from the constructor defaults.
                IsEditMode                                 = args.IsEditMode;
                Title                                      = LocTitle;
                // Both names point at the same object whose contents just changed, so bindings are
                // told to read it again.
                RaisePropertyChanged("EditViewModel");
                RaisePropertyChanged("SummaryViewModel");
            }
        }

        public override System.Threading.Tasks.Task OnViewAppearingAsync()
        {
            // Picks up whatever RoomModel.Sensors holds each time the view shows, including on
            // return from another screen. Null becomes an empty list. Needs _roomModel set by
            // InitializeAsync.
            Sensors = _roomModel.Sensors ?? new List<SensorModel>();
            
            return base.OnViewAppearingAsync();
        }

        /// <summary>
        /// Navigation payload for this view model, read-only once built. The protected constructor
        /// leaves CreateInstance as the way to make one outside derived types.
        /// </summary>
        public class Args
        {
            protected Args(RoomModel roomModel, bool isEditMode)
            {
                RoomModel  = roomModel;
                IsEditMode = isEditMode;
            }

            public RoomModel RoomModel  { get; }
            public bool      IsEditMode { get; }

            public static Args CreateInstance(RoomModel roomModel, bool isEditMode)
            {
                return new Args(roomModel, isEditMode);
            }
        }

        #region Localization
        
        /// <summary>
        /// Used as the page Title in InitializeAsync.
        /// </summary>
        public string LocTitle                             => Strings.room_config_title;
        public string LocSensorsInRoom                     => Strings.room_config_sensors_in_room;
        public string LocButtonAddSensor                   => Strings.room_config_add_sensor;
        
        #endregion Localization
    }
}
