/*
 * Drives a sensor's configuration page, which switches between an edit view and a read-only
 * summary. InitializeAsync takes an Args payload, builds one SensorSummaryViewModel that serves as
 * both the edit and the summary model, and then applies the mode from the payload. The save
 * command toggles the mode: from edit it saves through the shared model and, on success, flips to
 * summary, which rebuilds the summary and retitles the page; from summary it flips back to edit.
 * The delete command asks for confirmation, removes the sensor through the room service and leaves
 * the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor
{
    public class SensorConfigurationViewModel : ViewModel
    {
        private readonly IConfigurationService _configurationService;
        private readonly IRoomService _roomService;
        private readonly ISensorService _sensorService;
        private RelayCommand _cmdDelete;
        private RelayCommand _cmdSave;

        /// <summary>
        /// Null until InitializeAsync sets it, so neither view is shown before the models exist;
        /// true shows the edit view, false the summary.
        /// </summary>
        private bool? _isEditMode;

        private RoomModel _roomModel;

        private SensorModel _sensorModel;

        public SensorConfigurationViewModel(IRoomService roomService, ISensorService sensorService,
            IConfigurationService configurationService)
        {
            _roomService = roomService;
            _sensorService = sensorService;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Returns the same object as SummaryViewModel, since the summary type derives from the
        /// edit type, so the summary shows exactly what was edited.
        /// </summary>
        public SensorEditViewModel EditViewModel => SummaryViewModel;

        public SensorSummaryViewModel SummaryViewModel { get; private set; }

        public bool? IsEditMode
        {
            get => _isEditMode;
            set
            {
                // Setting an equal value returns early, so a second false neither rebuilds the
                // summary nor resets the title.
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    RaisePropertyChanged(nameof(IsEditMode));
                    RaisePropertyChanged(nameof(ShowEditView));
                    RaisePropertyChanged(nameof(ShowSummaryView));

                    // Only a change to false refreshes the summary and titles the page with the
                    // display name; a change to true leaves the title as it is, such as the
                    // generic title set during initialization.
                    if (_isEditMode.HasValue && !_isEditMode.Value)
                    {
                        SummaryViewModel.UpdateSummary();
                        Title = EditViewModel.SensorDisplayName;
                    }
                }
            }
        }

        /// <summary>
        /// Null counts as false, so the edit view stays hidden until a mode is set.
        /// </summary>
        public bool ShowEditView => IsEditMode.GetValueOrDefault();

        /// <summary>
        /// Compares with false rather than negating, so null also hides the summary view.
        /// </summary>
        public bool ShowSummaryView => IsEditMode == false;

        public ICommand CmdDelete
        {
            get
            {
                // Built once on first access and cached, so bindings get the same command instance
                // each time.
                if (_cmdDelete != null)
                {
                    return _cmdDelete;
                }

                _cmdDelete = new RelayCommand(async () =>
                {
                    var config = new ConfirmConfig
                    {
                        CancelText = LocConfirmDeleteCancel,
                        OkText = LocConfirmDeleteOk,
                        Message = LocConfirmDeleteMessage,
                        Title = LocConfirmDeleteTitle
                    };
                    var result = await UserDialogs.Instance.ConfirmAsync(config);
                    // Only a confirmed dialog deletes; cancelling leaves the sensor and the page
                    // as they are.
                    if (result)
                    {
                        // The page is popped only after the delete by Id has completed.
                        await _roomService.DeleteSensor(_sensorModel.Id);
                        await Navigation.PopAsync();
                    }
                });

                return _cmdDelete;
            }
        }

        public ICommand CmdSave
        {
            get
            {
                if (_cmdSave != null)
                {
                    return _cmdSave;
                }

                _cmdSave = new RelayCommand(() =>
                {
                    // A null mode falls to the else branch, so a press before initialization only
                    // switches to edit mode.
                    if (IsEditMode.HasValue && IsEditMode.Value)
                    {
                        try
                        {
                            // Only a successful save switches to the summary; a failed one keeps
                            // the edit view and says so.
                            SummaryViewModel?.Save();
                            IsEditMode = false;
                        }
                        catch (Exception)
                        {
                            UserDialogs.Instance.Alert("Failed to save to database");
                        }
                    }
                    else
                    {
                        IsEditMode = true;
                    }
                });

                return _cmdSave;
            }
        }

        /// <summary>
        /// Unless the payload is an Args with both a room and a sensor, nothing beyond the base
        /// initialization happens and the models and mode stay as they were.
        /// </summary>
        public override async Task InitializeAsync(object payload)
        {
            await base.InitializeAsync(payload);

            if (payload is Args args)
            {
                _roomModel = args.Room;
                _sensorModel = args.Sensor;

                if (_roomModel != null && _sensorModel != null)
                {
                    SummaryViewModel = new SensorSummaryViewModel(_roomModel, _sensorModel, _sensorService,
                        _configurationService);
                    // The summary's own initialization builds its info items, so they exist before
                    // the mode is applied.
                    await SummaryViewModel.InitializeAsync(null);

                    // Both names are raised because EditViewModel is computed from
                    // SummaryViewModel and has no setter of its own.
                    RaisePropertyChanged(nameof(EditViewModel));
                    RaisePropertyChanged(nameof(SummaryViewModel));

                    Title = LocTitle;

                    // The mode is set only after the summary is initialized, because the setter
                    // calls UpdateSummary when it is false; it then shows the sensor's name as title.
                    IsEditMode = args.IsEditMode;
                }
            }
        }

        public class Args
        {
            /// <summary>
            /// Protected, so outside code goes through CreateInstance, which must state the mode;
            /// the default of true applies only to derived classes.
            /// </summary>
            protected Args(RoomModel room, SensorModel sensor, bool isEditMode = true)
            {
                Room = room;
                Sensor = sensor;
                IsEditMode = isEditMode;
            }

            public RoomModel Room { get; }

            public SensorModel Sensor { get; }

            public bool IsEditMode { get; }

            public static Args CreateInstance(RoomModel room, SensorModel sensor, bool isEditMode)
            {
                return new Args(room, sensor, isEditMode);
            }
        }

        #region Localization

        /// <summary>
        /// Resource strings exposed for binding; the delete texts also fill the confirmation
        /// dialog.
        /// </summary>
        public string LocTitle => Strings.sensor_config_title;

        public string LocButtonDelete => Strings.sensor_config_button_delete;

        public string LocConfirmDeleteTitle => Strings.sensor_config_confirm_delete_title;

        public string LocConfirmDeleteOk => Strings.sensor_config_confirm_delete_ok;

        public string LocConfirmDeleteMessage => Strings.sensor_config_confirm_delete_message;

        public string LocConfirmDeleteCancel => Strings.sensor_config_confirm_delete_cancel;

        #endregion
    }
}
