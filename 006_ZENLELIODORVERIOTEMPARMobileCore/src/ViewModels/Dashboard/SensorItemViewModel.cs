/*
 * Presents one sensor's live readings, its status against the room's temperature limits and
 * one-day chart previews to a bound view. The constructor shows the sensor's stored values at
 * once. ConnectAsync then loads the room, copies its limits into the boundary properties,
 * subscribes to the sensor data stream and to an invalidation timer, and starts a background task
 * that builds both chart previews. Every incoming sample and every timer notification passes
 * through Update, which either applies calibrated values or switches the four display strings to a
 * no-data placeholder. Disconnect releases what ConnectAsync set up, after which ConnectAsync can
 * run again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common.Extensions;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts;
using Microcharts;
using System.Threading;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard
{
    public class SensorItemViewModel : ViewModel
    {
        /// <summary>
        /// The same 30-second age serves two purposes: it is the freshness test in Update and the
        /// timeout given to the invalidation timer.
        /// </summary>
        private static readonly TimeSpan DataMaxAge = TimeSpan.FromSeconds(30.0);
        /// <summary>
        /// Not readonly because ConnectAsync replaces it with the room from the room service; it
        /// stays null until then.
        /// </summary>
        private RoomModel _roomModel;
        private readonly SensorModel _sensorModel;
        private readonly IRoomService _roomService;
        private readonly INavigationManager _navigationManager;
        private readonly ISensorService _sensorService;
        private uint _currentBatteryLevel;
        private double _currentHumidity;
        private int _currentRssi;
        private double _currentTemperature;
        private IDisposable _updateSubscription;
        private RoomStatus _status;
        private IDisposable _offlineSubscription;
        /// <summary>
        /// Its notifications call Update(null), which marks the sensor offline; the data
        /// subscription calls PostponeTimeout on it before each Update.
        /// </summary>
        private readonly DataInvalidationTimer _dataInvalidationTimer;
        private bool _showSensorHelp;
        private Chart _temperatureChart;
        private RelayCommand _cmdShowTemperatureChart;
        private RelayCommand _cmdShowHumidityChart;
        private Chart _humidityChart;
        /// <summary>
        /// Non-null only while a chart task has been started and not yet cancelled by Disconnect;
        /// ConnectAsync checks it so that only one chart task is started per connection.
        /// </summary>
        private CancellationTokenSource _chartCancellationTokenSource;

        /// <summary>
        /// Copies of the room limits, filled in by ConnectAsync so the view can bind to them; all
        /// four stay null when the room service returns no room.
        /// </summary>
        private double? _temperatureBoundaryMin;
        private double? _temperatureBoundaryMax;
        private double? _humidityBoundaryMin;
        private double? _humidityBoundaryMax;

        public SensorItemViewModel(RoomModel roomModel, SensorModel sensorModel, IRoomService roomService, INavigationManager navigationManager, ISensorService sensorService)
        {
            _roomModel = roomModel;
            _sensorModel = sensorModel;
            _roomService = roomService;
            _navigationManager = navigationManager;
            _sensorService = sensorService;

            _dataInvalidationTimer = new DataInvalidationTimer(DataMaxAge);

            if (sensorModel != null)
            {
                // This runs before ConnectAsync loads the room. CurrentTemperature reads
                // _roomModel; without a room there are no limits, and the status is Attention.
                Update(sensorModel.Values);
            }
        }

        public Chart TemperatureChart
        {
            get { return _temperatureChart; }
            set
            {
                _temperatureChart = value;
                RaisePropertyChanged(nameof(TemperatureChart));
            }
        }

        public ICommand CmdShowTemperatureChart
        {
            get
            {
                // The command is created on first access and cached, so every read returns the
                // same instance.
                return _cmdShowTemperatureChart ?? (_cmdShowTemperatureChart = new RelayCommand(async () =>
                {
                    // The arguments are serialized to JSON because ShowDialog takes its payload as
                    // a string. _sensorModel.Id is read when the command runs, not when it is
                    // created.
                    var args = new ChartDialogViewModelArgs()
                    {
                        ChartType = ChartType.SensorTemperature,
                        SensorId = _sensorModel.Id,

                        Title2 = Name,
                        Title = Strings.unit_temperatur_label,
                        Unit = Strings.unit_celsius_symbol
                    };

                    // Encapsulate args as a json object to pass it as a string to the navigation manager                    
                    string payload = JsonConvert.SerializeObject(args);

                    // Launch dialogue to display chart
                    await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
                }));
            }
        }

        public ICommand CmdShowHumidityChart
        {
            get
            {
                // Built the same way as the temperature command, but with the humidity chart type,
                // label and unit.
                return _cmdShowHumidityChart ?? (_cmdShowHumidityChart = new RelayCommand(async () =>
                {
                    var args = new ChartDialogViewModelArgs()
                    {
                        ChartType = ChartType.SensorHumidity,
                        SensorId = _sensorModel.Id,

                        Title2 = Name,
                        Title = Strings.unit_humidity_label,
                        Unit = Strings.unit_humidity_symbol
                    };

                    // Encapsulate args as a json object to pass it as a string to the navigation manager                    
                    string payload = JsonConvert.SerializeObject(args);

                    // Launch dialogue to display chart
                    await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
                }));
            }
        }

        public Chart HumidityChart
        {
            get { return _humidityChart; }
            set
            {
                _humidityChart = value;
                RaisePropertyChanged(nameof(HumidityChart));
            }
        }

        public TemperatureUnit TemperatureUnit { get; set; }

        public SensorModel Model => _sensorModel;

        /// <summary>
        /// Returns an empty string when no sensor model was given; ConnectAsync raises a change for
        /// it after the room loads.
        /// </summary>
        public string Name
        {
            get
            {
                string name = string.Empty;
                if (_sensorModel != null)
                {
                    name = _sensorModel.DisplayName;
                }
                return name;
            }
        }

        public RoomStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        public string TemperatureUnitSymbol
        {
            get
            {
                string temperatureString = string.Empty;

                // Any TemperatureUnit value other than the two handled here leaves the result as
                // the empty string.
                if (TemperatureUnit == TemperatureUnit.Celsius)
                {
                    temperatureString = LocUnitCelsiusSymbol;
                }
                else if (TemperatureUnit == TemperatureUnit.Fahrenheit)
                {
                    temperatureString = LocUnitCelsiusSymbol;
                }

                return temperatureString;
            }
        }

        public double CurrentTemperature
        {
            get { return _currentTemperature; }
            set
            {
                _currentTemperature = value;
                RaisePropertyChanged(nameof(CurrentTemperature));
                RaisePropertyChanged(nameof(CurrentTemperatureDisplay));

                // Status is recomputed on every temperature set. The range is inclusive at both
                // ends, so a value exactly on a limit stays Ok. Humidity does not affect
                // Status.
                if( (_roomModel?.TemperatureLimitMin <= _currentTemperature) && (_currentTemperature <= _roomModel?.TemperatureLimitMax))
                {
                    Status = RoomStatus.Ok;
                }
                else
                {
                    Status = RoomStatus.Attention;
                }
            }
        }

        public string CurrentTemperatureDisplay
        {
            get
            {
                // Reads the stored value only while online, so a stale temperature is hidden once
                // the sensor goes offline. F1 rounds to one decimal: 20.84 is shown as "20.8".
                string temperatureString = Strings.no_data_value_floatingpoint;

                if (!_isOffline)
                {
                    temperatureString = $"{CurrentTemperature:F1}";
                }

                return temperatureString;
            }
        }

        public double CurrentHumidity
        {
            get { return _currentHumidity; }
            set
            {
                _currentHumidity = value;
                RaisePropertyChanged(nameof(CurrentHumidity));
                RaisePropertyChanged(nameof(CurrentHumidityDisplay));
            }
        }

        public string CurrentHumidityDisplay
        {
            get
            {
                // Same offline rule as the temperature display, also with one decimal.
                string humidityString = Strings.no_data_value_floatingpoint;

                if (!_isOffline)
                {
                    humidityString = $"{CurrentHumidity:F1}";
                }

                return humidityString;
            }
        }

        public uint CurrentBatteryLevel
        {
            get { return _currentBatteryLevel; }
            set
            {
                _currentBatteryLevel = value;
                RaisePropertyChanged(nameof(CurrentBatteryLevel));
                RaisePropertyChanged(nameof(CurrentBatteryLevelDisplay));
            }
        }

        public string CurrentBatteryLevelDisplay
        {
            get
            {
                // Uses the generic placeholder, unlike temperature and humidity, because the value
                // is an integer and is shown without a decimal format.
                string batteryLevelString = Strings.no_data_value_generic;

                if (!_isOffline)
                {
                    batteryLevelString = $"{CurrentBatteryLevel}";
                }

                return batteryLevelString;
            }
        }

        public int CurrentRssi
        {
            get { return _currentRssi; }
            set
            {
                _currentRssi = value;
                RaisePropertyChanged(nameof(CurrentRssi));
                RaisePropertyChanged(nameof(CurrentRssiDisplay));
            }
        }

        public string CurrentRssiDisplay
        {
            get
            {
                string currentRssiString = Strings.no_data_value_generic;

                if (!_isOffline)
                {
                    currentRssiString = $"{CurrentRssi}";
                }

                return currentRssiString;
            }
        }

        public bool ShowSensorHelp
        {
            get
            {
                return _showSensorHelp;
            }
            set
            {
                // The notification is raised only on a real change, so Update can set this on
                // every sample without flooding the view.
                if(value != _showSensorHelp)
                {
                    _showSensorHelp = value;
                    RaisePropertyChanged(nameof(ShowSensorHelp));
                }
            }
        }

        /// <summary>
        /// Starts as true, so until a fresh sample arrives every display property shows its
        /// placeholder.
        /// </summary>
        bool _isOffline = true;

        public double? TemperatureBoundaryMin {
            get { return _temperatureBoundaryMin; }
            set
            {
                _temperatureBoundaryMin = value;
                RaisePropertyChanged(nameof(TemperatureBoundaryMin));
            }
        }

        public double? TemperatureBoundaryMax {
            get { return _temperatureBoundaryMax; }
            set
            {
                _temperatureBoundaryMax = value;
                RaisePropertyChanged(nameof(TemperatureBoundaryMax));
            }
        }

        public double? HumidityBoundaryMin {
            get { return _humidityBoundaryMin; }
            set
            {
                _humidityBoundaryMin = value;
                RaisePropertyChanged(nameof(HumidityBoundaryMin));
            }
        }

        public double? HumidityBoundaryMax {
            get { return _humidityBoundaryMax; }
            set
            {
                _humidityBoundaryMax = value;
                RaisePropertyChanged(nameof(HumidityBoundaryMax));
            }
        }

        /// <summary>
        /// Handles both live data and the invalidation timer, which passes null.
        /// </summary>
        public void Update(SensorDataModel sensorDataModel)
        {
            // Use this pattern if the device is expected to send packets of data at a periodic 
            // rate that is shorter than the default or configured data invalidation timer
            if (sensorDataModel != null && DateTimeOffset.Now - sensorDataModel.Timestamp < DataMaxAge)
            {
                // Must be cleared before the setters below, because each setter raises its display
                // property, and those read _isOffline.
                _isOffline = false;
                ShowSensorHelp = false;
                // The calibration offset is added to the raw reading. Example: raw 21.3 with
                // calibration -0.5 stores 20.8. Setting CurrentTemperature also recomputes Status.
                CurrentTemperature = sensorDataModel.Temperature + _sensorModel.TemperatureCalibration;
                CurrentHumidity = sensorDataModel.Humidity + _sensorModel.HumidityCalibration;
                CurrentRssi = sensorDataModel.RSSI;
                CurrentBatteryLevel = sensorDataModel.BatteryLevel;
            }
            else
            {
                // The stored values are kept as they are; only the display strings change to
                // placeholders. Error replaces whatever status the temperature setter set earlier.
                _isOffline = true;
                ShowSensorHelp = true;
                Status = RoomStatus.Error;

                // Raise property changed events for string display properties to ensure offline sensors
                // show the correct offline indicator
                RaisePropertyChanged(nameof(CurrentTemperatureDisplay));
                RaisePropertyChanged(nameof(CurrentHumidityDisplay));
                RaisePropertyChanged(nameof(CurrentRssiDisplay));
                RaisePropertyChanged(nameof(CurrentBatteryLevelDisplay));
            }
        }

        /// <summary>
        /// The null check on _updateSubscription makes repeated calls do nothing while connected;
        /// Disconnect clears it so the next call reloads the room.
        /// </summary>
        public async Task ConnectAsync()
        {
            if (_updateSubscription == null)
            {
                _roomModel = await _roomService.GetRoomAsync();

                // The casts make each limit nullable, so a missing room gives null boundaries.
                TemperatureBoundaryMin = (double?)_roomModel?.TemperatureLimitMin;
                TemperatureBoundaryMax = (double?)_roomModel?.TemperatureLimitMax;
                HumidityBoundaryMin = (double?)_roomModel?.HumidityLimitMin;
                HumidityBoundaryMax = (double?)_roomModel?.HumidityLimitMax;

                // The bound view re-reads the name and current values now that the room has been
                // loaded.
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(CurrentTemperature));
                RaisePropertyChanged(nameof(CurrentTemperatureDisplay));
                RaisePropertyChanged(nameof(CurrentHumidity));
                RaisePropertyChanged(nameof(CurrentHumidityDisplay));

                // Subscribe to invalidation timer for removing live sensor data if the latest sensor data packet is
                // expired
                _offlineSubscription = _dataInvalidationTimer.Subscribe(x =>
                {
                    Update(null);

                }, ex =>
                {
                });

                // Only samples for this sensor pass the filter. Sample then delivers at most the
                // latest one per second, and only in seconds where a new sample arrived. ObserveOn
                // moves the handler onto the default scheduler, so the property changes it causes
                // are raised off the calling thread.
                _updateSubscription = _sensorService.SensorDataObservable
                .Where(data => data != null && data.SensorId == _sensorModel.Id)
                .Sample(TimeSpan.FromSeconds(1.0))
                .ObserveOn(Scheduler.Default)
                .Subscribe(sensors =>
                {
                    _dataInvalidationTimer?.PostponeTimeout();
                    // The emitted item is not used; the handler re-reads _sensorModel.Values and
                    // passes that to Update.
                    Update(_sensorModel.Values);
                });

                if(_chartCancellationTokenSource == null)
                {
                    _chartCancellationTokenSource = new CancellationTokenSource();
                    // The token is passed to Task.Run, and Disconnect cancels it through this
                    // source.
                    Task.Run(async () =>
                    {
                        // Calculate the number of data samples in one day
                        int samplesPerDay = (int)(TimeSpan.FromDays(1.0).TotalSeconds / TimeSpan.FromSeconds(600.0).TotalSeconds);

                        // GetTemperatureLogs
                        var temperatureLogs = _sensorService.GetTemperatureLogs(_sensorModel.Id);

                        if(temperatureLogs!=null && temperatureLogs.Any())
                        {
                            // Keeps only the newest 144 entries, or all of them if there are
                            // fewer.
                            temperatureLogs = temperatureLogs.TakeLast(samplesPerDay).ToList();

                            // Calculate the y-axis scale based on the lower and upper values in the data set
                            var scaleMin = temperatureLogs.Select(x => x.Item2).Min();
                            var scaleMax = temperatureLogs.Select(x => x.Item2).Max();
                            var delta = Math.Abs(scaleMax - scaleMin);

                            scaleMin -= (delta * 0.1);
                            scaleMax += (delta * 0.1);

                            // The room limits are passed as the warning range; without a room
                            // there is none.
                            var preview = MicroChartBuilder.BuildPreview(temperatureLogs, scaleMin, scaleMax, _roomModel?.TemperatureLimitMin, _roomModel?.TemperatureLimitMax);

                            // Assigned from the background task, so the chart's property change is
                            // raised on that thread.
                            TemperatureChart = preview;
                        }

                        // Humidity uses the same last-day window and 10% padding as temperature,
                        // and passes the room's humidity limits as its warning range.
                        var humidityLogs = _sensorService.GetHumidityLogs(_sensorModel.Id);

                        if (humidityLogs != null && humidityLogs.Any())
                        {
                            humidityLogs = humidityLogs.TakeLast(samplesPerDay).ToList();

                            // Calculate the y-axis scale based on the lower and upper values in the data set
                            var scaleMin = humidityLogs.Select(x => x.Item2).Min();
                            var scaleMax = humidityLogs.Select(x => x.Item2).Max();
                            var delta = Math.Abs(scaleMax - scaleMin);

                            scaleMin -= (delta * 0.1);
                            scaleMax += (delta * 0.1);

                            var preview = MicroChartBuilder.BuildPreview(humidityLogs, scaleMin, scaleMax, _roomModel?.HumidityLimitMin, _roomModel?.HumidityLimitMax);

                            HumidityChart = preview;
                        }

                    }, _chartCancellationTokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Each reference is set to null after it is released, so a second call does nothing and
        /// ConnectAsync can subscribe again. Charts that were already built stay in place.
        /// </summary>
        public void Disconnect()
        {
            if(_chartCancellationTokenSource != null)
            {
                _chartCancellationTokenSource.Cancel();
                _chartCancellationTokenSource = null;
            }

            if (_offlineSubscription != null)
            {
                _offlineSubscription.Dispose();
                _offlineSubscription = null;
            }

            if (_updateSubscription != null)
            {
                _updateSubscription.Dispose();
                _updateSubscription = null;
            }
        }

        #region Localization Strings

        /// <summary>
        /// The localized properties read the resource strings on each access, so bindings get the
        /// current culture's text.
        /// </summary>
        public string LocBatteryLevelLabel
        {
            get
            {
                return Strings.sensor_card_battery_level_label;
            }
        }

        public string LocBatteryLevelSymbol
        {
            get
            {
                return Strings.sensor_card_battery_level_symbol;
            }
        }

        public string LocUnitCelsiusSymbol
        {
            get
            {
                return Strings.unit_celsius_symbol;
            }
        }

        public string LocUnitFahrenheitSymbol
        {
            get
            {
                return Strings.unit_fahrenheit_symbol;
            }
        }

        public string LocUnitHumiditySymbol
        {
            get
            {
                return Strings.unit_humidity_symbol;
            }
        }

        public string LocUnitRssiLabel
        {
            get
            {
                return Strings.unit_rssi_label;
            }
        }

        public string LocUnitRssiSymbol
        {
            get
            {
                return Strings.unit_rssi_symbol;
            }
        }

        #endregion

        #region sensor help specific strings
        /// <summary>
        /// The help title reads the help link string from the resources.
        /// </summary>
        public string LocSensorHelpTitle
        {
            get
            {
                return Strings.sensor_card_help_link;
            }
        }
        #endregion
    }
}
