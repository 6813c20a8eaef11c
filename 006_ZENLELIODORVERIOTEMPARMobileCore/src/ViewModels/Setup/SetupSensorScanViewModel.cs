/*
 * Runs the setup step where the user picks which Bluetooth sensors belong to the room being set
 * up. When the view appears, the room is loaded once and sensors the sensor service knows that are
 * not in the room are removed. A scan then starts, and when it ends, even by failing, the
 * selectable list is built once, marked by _sensorListInitialized. Later rescans through CmdScan
 * only append sensors with new Ids. Once built, the list ends with a "refresh_id" entry used as
 * the rescan item. Validation needs at least one selected entry, and saving writes the selected
 * sensors back to the room.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using Xamarin.CommunityToolkit.ObjectModel;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    public class SetupSensorScanViewModel : SetupStepBaseViewModel
    {
        private readonly IBleScanner _bleScanner;
        private readonly IRoomService _roomService;
        private readonly ISensorService _sensorService;

        private RelayCommand _cmdScan;
        private RelayCommand<SensorModel> _cmdSensorSelected;

        private RoomModel _roomModel;
        /// <summary>
        /// True only while ScanAsync runs, so an overlapping call returns at once instead of
        /// starting a second scan.
        /// </summary>
        private bool _scanInProgress;
        private IDisposable _scanSubscription;
        /// <summary>
        /// The most recent initial scan, kept so a view that appears again during that scan
        /// subscribes to it instead of starting another.
        /// </summary>
        private Task _scanTask;
        private List<SelectableSensorItem> _selectableSensors;
        private ObservableRangeCollection<object> _selectedSensors;
        /// <summary>
        /// Set by the first UpdateSensorListing call that has a room; after that, listing changes
        /// only append new sensors.
        /// </summary>
        private bool _sensorListInitialized;
        private List<SensorModel> _sensors = new List<SensorModel>();

        public SetupSensorScanViewModel(IRoomService roomService, ISensorService sensorService, IBleScanner bleScanner)
        {
            _roomService = roomService;
            _sensorService = sensorService;
            _bleScanner = bleScanner;

            _selectableSensors = new List<SelectableSensorItem>();
            _selectedSensors = new ObservableRangeCollection<object>();
        }

        public string LocTitle => Strings.setup_step06_title;

        public string LocStepCount => Strings.setup_step06_step_count;

        public string LocSensorsFound => Strings.setup_step06_sensors_found;

        public string LocRescan => Strings.setup_step06_rescan;

        public string LocSearchSensors => Strings.setup_step06_search_sensors;

        public string LocButtonNext => Strings.button_next;

        public string LocButtonBack => Strings.button_back;

        public string LocSensorHelpTitle => Strings.setup_step06_sensor_help_link;

        public string SensorCountDisplay
        {
            get
            {
                var text = string.Empty;

                var sensorCount = 0;
                if (SelectableSensors != null)
                {
                    // The trailing rescan entry is not a sensor, so three sensors plus that entry
                    // give a count of 3 and the text "3 " followed by the plural word.
                    sensorCount = SelectableSensors.Count(x => !"refresh_id".Equals(x.Id));
                }

                if (sensorCount == 0)
                {
                    text = Strings.setup_sensors_found_none;
                }
                else if (1 == sensorCount)
                {
                    text = $"{sensorCount} {Strings.setup_sensors_found_singular}";
                }
                else
                {
                    text = $"{sensorCount} {Strings.setup_sensors_found_plural}";
                }

                return text;
            }
        }

        public List<SensorModel> Sensors
        {
            get => _sensors;
            set
            {
                _sensors = value;

                RaisePropertyChanged("Sensors");
            }
        }

        public List<SelectableSensorItem> SelectableSensors
        {
            get => _selectableSensors;
            set
            {
                _selectableSensors = value;

                RaisePropertyChanged("SelectableSensors");
                // The count text is derived from this list, so it is raised again whenever the
                // list is replaced.
                RaisePropertyChanged("SensorCountDisplay");
            }
        }

        public ObservableRangeCollection<object> SelectedSensors
        {
            get => _selectedSensors;
            set
            {
                if (!object.Equals(_selectedSensors, value))
                {
                    _selectedSensors = value;
                }
            }
        }

        public ICommand CmdScan =>
            _cmdScan ?? (_cmdScan = new RelayCommand(
                async () =>
                {
                    // Rescans only after the first listing exists, because the refresh branch of
                    // UpdateSensorListing expects the trailing entry. If a scan is already
                    // running, ScanAsync returns at once and the listing is refreshed with what is
                    // known so far.
                    if (_sensorListInitialized)
                    {
                        await ScanAsync();

                        UpdateSensorListing(refresh: true);
                    }
                }));

        public ICommand CmdSensorSelected =>
            _cmdSensorSelected ?? (_cmdSensorSelected =
                new RelayCommand<SensorModel>(
                    async sensorModel =>
                    {
                        // Configuration needs a room, so a tap before OnViewAppearingAsync has
                        // loaded the room does nothing.
                        if (_roomModel != null && sensorModel != null)
                        {
                            var args = SensorConfigurationViewModel.Args.CreateInstance(_roomModel, sensorModel, true);
                            await Navigation.NavigateToAsync<SensorConfigurationViewModel>(args);
                        }
                    }));

        private async Task ScanAsync()
        {
            if (!_scanInProgress)
            {
                _scanInProgress = true;

                try
                {
                    UserDialogs.Instance.ShowLoading(Strings.scanning_for_sensors);

                    // Nothing here stops the scanner; the listing later reads whatever
                    // _sensorService.Sensors holds.
                    await _bleScanner.StartAsync();

                    // Waiting a few seconds to help sensors "wakeup".
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }
                finally
                {
                    // Hidden here too when StartAsync throws.
                    UserDialogs.Instance.HideLoading();
                    _scanInProgress = false;
                }
            }
        }

        public override async Task OnViewAppearingAsync()
        {
            await base.OnViewAppearingAsync();

            // Loaded once and reused on later appearances, including when the user comes back to
            // this step.
            if (_roomModel == null)
            {
                _roomModel = await _roomService.GetRoomAsync();
            }

            // Get sensor list
            if (!_sensorListInitialized && !_scanInProgress)
            {
                // Clears stale sensors before scanning: if the service knows A, B and C and the
                // room holds B, the Ids of A and C are removed, as matched by SensorModelComparer.
                // A room with no sensors has every known sensor removed.
                IList<SensorModel> sensors = _sensorService.Sensors ?? new List<SensorModel>();
                if (sensors.Any())
                {
                    var roomSensors = _roomModel.Sensors ?? new List<SensorModel>();
                    if (roomSensors.Any())
                    {
                        var sensorIds = sensors
                            .Except(roomSensors, new SensorModelComparer())
                            .Select(x => x.Id)
                            .ToArray();

                        _sensorService.RemoveAll(sensorIds);
                    }
                    else
                    {
                        var sensorIds = sensors
                            .Select(x => x.Id)
                            .ToArray();

                        _sensorService.RemoveAll(sensorIds);
                    }
                }

                // Not awaited, so the view appears while the loading dialog runs; the subscription
                // below picks up the result.
                _scanTask = ScanAsync();
            }

            // Attaching a bluetooth scanning to get sensors ASAP, also to a scan that still runs
            // from before the step was left. A failed scan lists what is known, with the rescan.
            if (!_sensorListInitialized && _scanSubscription == null && _scanTask != null)
            {
                // ToObservable signals once when the task ends, whether it succeeds or throws, and
                // both paths build the initial listing on the synchronization context that
                // OnViewAppearingAsync ran on.
                _scanSubscription = _scanTask
                    .ToObservable()
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(unit => { UpdateSensorListing(refresh: false); }, ex => { UpdateSensorListing(refresh: false); });
            }
        }

        public override async Task OnViewDisappearingAsync()
        {
            await base.OnViewDisappearingAsync();

            // Dropping the subscription keeps a pending scan from building the listing while the
            // step is hidden; the scan itself keeps running and is attached again on the next
            // appearance.
            if (_scanSubscription != null)
            {
                _scanSubscription.Dispose();
                _scanSubscription = null;
            }
        }

        private void UpdateSensorListing(bool refresh = false)
        {
            if (refresh && _sensorListInitialized)
            {
                // Only sensors whose Id is not already in Sensors are added, so entries already
                // listed keep their selection state.
                var newSensors = _sensorService.Sensors.ToList();
                var addSensors = new List<SensorModel>();
                foreach (var sensor in newSensors)
                {
                    if (Sensors.All(x => x.Id != sensor.Id))
                    {
                        addSensors.Add(sensor);
                    }
                }

                if (addSensors.Any())
                {
                    Sensors.AddRange(addSensors);
                    var newSelectableSensors = addSensors.Select(x => new SelectableSensorItem(x.Id, x.DisplayName));
                    // Inserted before the last item so the rescan entry stays at the end: with [A,
                    // B, refresh] the count is 3 and the index 2, giving [A, B, C, refresh].
                    _selectableSensors.InsertRange(SelectableSensors.Count - 1, newSelectableSensors);

                    // A new list instance goes through the setter so that bindings see a changed
                    // reference and the count text is raised again.
                    SelectableSensors = new List<SelectableSensorItem>(_selectableSensors);
                }
            }
            else if (!_sensorListInitialized && _roomModel != null)
            {
                // The first listing needs a room so its existing sensors can be preselected;
                // without one, nothing is built and a later call tries again.
                Sensors = _sensorService.Sensors.ToList();
                var list = Sensors
                    .Select(x => new SelectableSensorItem(x.Id, x.DisplayName))
                    .ToList();
                var roomSensors = _roomModel.Sensors;
                // A room that already has sensors preselects only those; a room with none starts
                // with every found sensor selected.
                if (roomSensors.Any())
                {
                    foreach (var selectableSensorItem in list)
                    {
                        var sensorModel = roomSensors
                            .Any(x => x.Id == selectableSensorItem.Id);
                        if (sensorModel)
                        {
                            selectableSensorItem.IsSelected = true;

                            SelectedSensors.Add(selectableSensorItem);
                        }
                    }
                }
                else
                {
                    foreach (var selectableSensorItem in list)
                    {
                        selectableSensorItem.IsSelected = true;
                    }

                    SelectedSensors.AddRange(list, NotifyCollectionChangedAction.Add);
                }

                // Added after the selection pass, so the rescan entry is not marked selected here
                // or put in SelectedSensors.
                list.Add(new SelectableSensorItem("refresh_id", LocSearchSensors));

                SelectableSensors = list;

                _sensorListInitialized = true;
            }
        }

        protected override Task<bool> ValidateAsync()
        {
            // Any selected entry is enough; with none selected the user is alerted and CmdNext
            // stops before saving.
            var canSave = (SelectableSensors != null && SelectableSensors.Any(x => x.IsSelected));
            if (!canSave)
            {
                UserDialogs.Instance.Alert(Strings.setup_sensor_selection_message);
            }

            return Task.FromResult(canSave);
        }

        protected override async Task<bool> SaveAsync()
        {
            var success = false;
            if (_roomModel != null)
            {
                var roomSensors = new List<SensorModel>();
                // Each selected entry is mapped back to a sensor by Id, and entries with no
                // matching sensor in Sensors are skipped.
                foreach (var selectableSensorItem in SelectableSensors.Where(x => x.IsSelected))
                {
                    var sensorModel = Sensors.FirstOrDefault(x => x.Id == selectableSensorItem.Id);
                    if (sensorModel != null)
                    {
                        roomSensors.Add(sensorModel);
                    }
                }

                _roomModel.Sensors = roomSensors;

                // A false result from the room service, or having no room at all, makes CmdNext
                // show its save-failure alert.
                success = await _roomService.SaveRoomAsync(_roomModel);
            }

            return success;
        }
    }
}
