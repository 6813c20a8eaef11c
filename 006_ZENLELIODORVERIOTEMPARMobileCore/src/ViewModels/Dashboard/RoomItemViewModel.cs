/*
 * Backs one room card on the dashboard. It loads the room and its limits from the room service,
 * then keeps a live average temperature, the largest pairwise gradient and an Ok, Error or Unknown
 * status up to date from sensor samples. ConnectAsync must run first: it reads the rate values
 * from stored logs, subscribes to the sensor stream (at most one sample a second) and to an
 * invalidation timer, and both subscriptions call the synchronized Update; it also starts a
 * one-off background load of four 24-hour preview charts. Disconnect cancels the chart load and
 * disposes both subscriptions, so a later ConnectAsync sets them up again. UpdateAsync pauses
 * Bluetooth scanning while it downloads sensor logs, then refreshes the rate values, and four
 * commands open a chart dialog whose settings travel as a JSON payload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using GalaSoft.MvvmLight.Command;

using Microcharts;

using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common.Extensions;
using Resx = ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx.Strings;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts;

using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard
{
    /// <summary>
    /// Values are kept as nullable doubles; each Display property turns one of them into text for
    /// binding, and Status sums them up against the room limits.
    /// </summary>
    public class RoomItemViewModel : ViewModel
    {
        /// <summary>
        /// Update ignores readings whose timestamp lies more than 30 seconds before now, both for
        /// the average and for the gradients.
        /// </summary>
        private static readonly TimeSpan DataMaxAge = TimeSpan.FromSeconds(30.0);

        #region Fields

        private RoomModel _roomModel;
        private readonly IRoomService _roomService;
        private readonly INavigationManager _navigationManager;
        private readonly IBleScanner _bleScanner;
        private readonly ISensorService _sensorService;
        private RoomStatus _status;
        private double? _temperatureAvg;
        private double? _temperatureVelocityPerDayAvg;
        private double? _temperatureVelocityPerHourAvg;
        private double? _temperatureGradientAvg;
        private IDisposable _updateSubscription;
        private DateTimeOffset? _updatedAt;
        private IDisposable _offlineSubscription;
        /// <summary>
        /// Created per instance. ConnectAsync subscribes to it so that Update also runs when no
        /// sensor data arrives, and each sensor sample calls PostponeTimeout on it before updating.
        /// </summary>
        private readonly DataInvalidationTimer _dataInvalidationTimer;
        private RelayCommand _cmdShowTemperatureChart;
        private RelayCommand _cmdShowGradientChart;
        private RelayCommand _cmdShowVelocityPerHourChart;
        private RelayCommand _cmdShowVelocityPerDayChart;
        private Chart _temperatureChart;
        private Chart _gradientChart;
        private Chart _velocityPerHourChart;
        private Chart _velocityPerDayChart;
        /// <summary>
        /// Non-null once a chart load has been started and not yet cancelled; ConnectAsync uses it
        /// as the guard that keeps the preview charts from loading twice.
        /// </summary>
        private CancellationTokenSource _chartCancellationTokenSource;
        private string _description;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The model given here is used only until ConnectAsync replaces it with the one from the
        /// room service; UpdateAsync reads its sensors until then.
        /// </summary>
        public RoomItemViewModel(RoomModel roomModel, IRoomService roomService, INavigationManager navigationManager, IBleScanner bleScanner, ISensorService sensorService)
        {
            _roomModel = roomModel;
            _roomService = roomService;
            _navigationManager = navigationManager;
            _bleScanner = bleScanner;
            _sensorService = sensorService;
            _dataInvalidationTimer = new DataInvalidationTimer();
        }

        #endregion Constructors

        #region Properties

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        /// <summary>
        /// Each chart setter raises a change on every assignment; the background load in
        /// ConnectAsync assigns each chart at most once per connection, and only when its list has
        /// data.
        /// </summary>
        public Chart TemperatureChart
        {
            get => _temperatureChart;
            set
            {
                _temperatureChart = value;
                RaisePropertyChanged();
            }
        }

        public Chart GradientChart
        {
            get => _gradientChart;
            set
            {
                _gradientChart = value;
                RaisePropertyChanged();
            }
        }

        public Chart VelocityPerHourChart
        {
            get => _velocityPerHourChart;
            set
            {
                _velocityPerHourChart = value;
                RaisePropertyChanged();
            }
        }

        public Chart VelocityPerDayChart
        {
            get => _velocityPerDayChart;
            set
            {
                _velocityPerDayChart = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and then cached, so bindings always get the same command. Running
        /// it serializes the dialog settings to JSON and awaits the dialog through the navigation
        /// manager; the temperature chart takes its title and unit straight from the resources.
        /// </summary>
        public ICommand CmdShowTemperatureChart =>
        _cmdShowTemperatureChart ?? (_cmdShowTemperatureChart = new RelayCommand(async () =>
        {
            var args = new ChartDialogViewModelArgs()
            {
                ChartType = ChartType.RoomTemperature,
                Title = Resx.unit_average_temperatur_label,
                Unit = Resx.unit_celsius_symbol
            };

            var payload = JsonConvert.SerializeObject(args);

            await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
        }));

        /// <summary>
        /// Same pattern as the temperature command, for the gradient chart with the gradient label
        /// and symbol.
        /// </summary>
        public ICommand CmdShowGradientChart =>
            _cmdShowGradientChart ?? (_cmdShowGradientChart = new RelayCommand(async () =>
            {
                var args = new ChartDialogViewModelArgs()
                {
                    ChartType = ChartType.RoomGradient,
                    Title = LocTemperatureGradientLabel,
                    Unit = LocTemperatureGradientSymbol
                };

                var payload = JsonConvert.SerializeObject(args);

                await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
            }));

        public ICommand CmdShowVelocityPerHourChart =>
            _cmdShowVelocityPerHourChart ?? (_cmdShowVelocityPerHourChart = new RelayCommand(async () =>
            {
                // The title joins the change-in-time text and the per-hour label with a single
                // space.
                var args = new ChartDialogViewModelArgs()
                {
                    ChartType = ChartType.RoomVelocityPerHour,
                    Title = $"{LocTemperatureChangeInTime} {LocTemperatureVelocityPerHourLabel}",
                    Unit = LocTemperatureVelocityPerHourSymbol
                };

                var payload = JsonConvert.SerializeObject(args);

                await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
            }));

        public ICommand CmdShowVelocityPerDayChart =>
            _cmdShowVelocityPerDayChart ?? (_cmdShowVelocityPerDayChart = new RelayCommand(async () =>
            {
                // Same as the per-hour command, with the per-day label and symbol.
                var args = new ChartDialogViewModelArgs()
                {
                    ChartType = ChartType.RoomVelocityPerDay,
                    Title = $"{LocTemperatureChangeInTime} {LocTemperatureVelocityPerDayLabel}",
                    Unit = LocTemperatureVelocityPerDaySymbol
                };

                var payload = JsonConvert.SerializeObject(args);

                await _navigationManager.ShowDialog<ChartDialogViewModel>(payload);
            }));

        public RoomStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Chosen from the room model's unit; any unit other than the two checked leaves the empty
        /// string.
        /// </summary>
        public string TemperatureUnitSymbol
        {
            get
            {
                string symbol = string.Empty;

                if (_roomModel.TemperatureUnit == TemperatureUnit.Celsius)
                {
                    symbol = LocUnitCelsiusSymbol;
                }
                else if (_roomModel.TemperatureUnit == TemperatureUnit.Fahrenheit)
                {
                    symbol = LocUnitCelsiusSymbol;
                }

                return symbol;
            }
        }

        /// <summary>
        /// Lower temperature limit copied from the room in ConnectAsync. Update needs the average
        /// at or above it for Ok; a null limit makes that lifted comparison false, so the status
        /// becomes Error.
        /// </summary>
        private double? _temperatureBoundaryMin;
        public double? TemperatureBoundaryMin
        {
            get => this._temperatureBoundaryMin;
            set
            {
                this._temperatureBoundaryMin = value;
                RaisePropertyChanged();
            }
        }

        private double? _temperatureBoundaryMax;
        /// <summary>
        /// Upper temperature limit; the average must be at or below it for Ok, and a null value
        /// leads to Error in the same way.
        /// </summary>
        public double? TemperatureBoundaryMax
        {
            get => this._temperatureBoundaryMax;
            set
            {
                this._temperatureBoundaryMax = value;
                RaisePropertyChanged();
            }
        }

        private double? _temperatureGradientBoundaryMax;
        /// <summary>
        /// Upper limit for the largest pairwise gradient that Update stores in
        /// TemperatureGradientAvg; there is no lower gradient limit.
        /// </summary>
        public double? TemperatureGradientBoundaryMax
        {
            get => _temperatureGradientBoundaryMax;
            set
            {
                _temperatureGradientBoundaryMax = value;
                RaisePropertyChanged();
            }
        }

        private double? _temperatureVelocityBoundaryPerHourMax;
        /// <summary>
        /// Upper limit for the per-hour rate. It is only checked when TemperatureVelocityPerHourAvg
        /// is non-null; a null limit against a known rate gives Error.
        /// </summary>
        public double? TemperatureVelocityBoundaryPerHourMax
        {
            get => _temperatureVelocityBoundaryPerHourMax;
            set
            {
                _temperatureVelocityBoundaryPerHourMax = value;
                base.RaisePropertyChanged();
            }
        }

        private double? _temperatureVelocityBoundaryPerDayMax;
        public double? TemperatureVelocityBoundaryPerDayMax
        {
            get => _temperatureVelocityBoundaryPerDayMax;
            set
            {
                _temperatureVelocityBoundaryPerDayMax = value;
                base.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Setting the average also raises a change for its display text, which is rebuilt from the
        /// value on each read.
        /// </summary>
        public double? TemperatureAvg
        {
            get => _temperatureAvg;
            set
            {
                _temperatureAvg = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TemperatureAvgDisplay));
            }
        }

        public string TemperatureAvgDisplay
        {
            get
            {
                // Falls back to the no-data resource text when there is no value; otherwise one
                // decimal in the current culture, so 21.46 shows as 21.5.
                string display = Resx.no_data_value_floatingpoint;

                if (TemperatureAvg.HasValue)
                {
                    display = $"{TemperatureAvg.Value:F1}";
                }

                return display;
            }
        }

        /// <summary>
        /// Update stores the largest gradient over all fresh sensor pairs here, or 0.0 when no pair
        /// can be measured; its display text is raised with it.
        /// </summary>
        public double? TemperatureGradientAvg
        {
            get => this._temperatureGradientAvg;
            set
            {
                this._temperatureGradientAvg = value;
                this.RaisePropertyChanged();
                base.RaisePropertyChanged(nameof(TemperatureGradientAvgDisplay));
            }
        }

        public string TemperatureGradientAvgDisplay
        {
            get
            {
                string display = Resx.no_data_value_floatingpoint;

                if (this.TemperatureGradientAvg.HasValue)
                {
                    display = $"{TemperatureGradientAvg.Value:F1}";
                }

                return display;
            }
        }

        /// <summary>
        /// UpdateByLogsAsync sets this from the last entry of the stored per-hour list, not from
        /// live samples.
        /// </summary>
        public double? TemperatureVelocityPerHourAvg
        {
            get => this._temperatureVelocityPerHourAvg;
            set
            {
                this._temperatureVelocityPerHourAvg = value;
                this.RaisePropertyChanged();
                RaisePropertyChanged(nameof(TemperatureChangePerHourAvgDisplay));
            }
        }

        public string TemperatureChangePerHourAvgDisplay
        {
            get
            {
                var display = Resx.no_data_value_floatingpoint;

                if (this.TemperatureVelocityPerHourAvg.HasValue)
                {
                    display = $"{TemperatureVelocityPerHourAvg.Value:F1}";
                }

                return display;
            }
        }

        /// <summary>
        /// UpdateByLogsAsync sets this from the last entry of the stored per-day list; Update
        /// compares it with the per-day limit.
        /// </summary>
        public double? TemperatureVelocityPerDayAvg
        {
            get => this._temperatureVelocityPerDayAvg;
            set
            {
                this._temperatureVelocityPerDayAvg = value;
                this.RaisePropertyChanged();
                base.RaisePropertyChanged(nameof(TemperatureChangePerDayAvgDisplay));
            }
        }

        public string TemperatureChangePerDayAvgDisplay
        {
            get
            {
                var display = Resx.no_data_value_floatingpoint;

                if (this.TemperatureVelocityPerDayAvg.HasValue)
                {
                    display = $"{TemperatureVelocityPerDayAvg.Value:F1}";
                }

                return display;
            }
        }

        public DateTimeOffset? UpdatedAt
        {
            get => this._updatedAt;
            set
            {
                this._updatedAt = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(UpdatedAtDisplay));
            }
        }

        /// <summary>
        /// Empty until UpdatedAt is set; after that, the prefix text followed by the local time in
        /// the full date, short time pattern.
        /// </summary>
        public string UpdatedAtDisplay
        {
            get
            {
                string display = string.Empty;

                if (this.UpdatedAt.HasValue)
                {
                    var localTime = UpdatedAt.Value.LocalDateTime;
                    display = $"{Resx.update_datetime_prefix} {localTime.ToString("f")}";
                }

                return display;
            }
        }

        /// <summary>
        /// Resource texts exposed for binding; the chart commands reuse the gradient and velocity
        /// texts as dialog titles and units.
        /// </summary>
        public string LocAverageTemperatureLabel => Resx.room_card_average_temperature_label;
        public string LocTemperatureGradientLabel => Resx.unit_temperature_gradient_label;
        public string LocTemperatureGradientSymbol => Resx.unit_temperature_gradient_symbol;
        public string LocTemperatureChangeInTime => Resx.room_card_temperature_change_in_time;
        public string LocLimitExceedanceLabel => Resx.room_card_limit_exceedance_in_session;
        public string LocTemperatureVelocityPerHourLabel => Resx.room_card_per_hour_label;
        public string LocTemperatureVelocityPerHourSymbol => Resx.unit_temperature_velocity_per_hour_symbol;
        public string LocTemperatureVelocityPerDayLabel => Resx.room_card_per_day_label;
        public string LocTemperatureVelocityPerDaySymbol => Resx.unit_temperature_velocity_per_day_symbol;
        public string LocUnitCelsiusSymbol => Resx.unit_celsius_symbol;
        public string LocUnitFahrenheitSymbol => Resx.unit_fahrenheit_symbol;

        #endregion Properties

        /// <summary>
        /// The room is fetched again and its limits are copied into the bound properties before the
        /// rate values are read, so every later status evaluation sees current limits. The
        /// subscriptions and the chart load each sit behind a null check, so calling this again
        /// while connected only refreshes the room and the rates.
        /// </summary>
        public async Task ConnectAsync()
        {
            _roomModel = await this._roomService.GetRoomAsync();

            Description = _roomModel.Description;

            //Room boundaries
            TemperatureBoundaryMin = _roomModel.TemperatureLimitMin;
            TemperatureBoundaryMax = _roomModel.TemperatureLimitMax;
            TemperatureGradientBoundaryMax = _roomModel.TemperatureGradientLimit;
            TemperatureVelocityBoundaryPerHourMax = _roomModel.TemperatureVelocityPerHourLimit;
            TemperatureVelocityBoundaryPerDayMax = _roomModel.TemperatureVelocityPerDayLimit;

            await UpdateByLogsAsync();

            // Raised again so bindings pick up the current text, including the no-data placeholder
            // for values that Update has not computed yet.
            this.RaisePropertyChanged(nameof(TemperatureAvgDisplay));
            this.RaisePropertyChanged(nameof(TemperatureGradientAvgDisplay));
            this.RaisePropertyChanged(nameof(TemperatureChangePerHourAvgDisplay));
            this.RaisePropertyChanged(nameof(TemperatureChangePerDayAvgDisplay));

            if (this._updateSubscription == null)
            {
                // Subscribes only after 2 seconds, then passes on at most the latest sample in
                // each second and handles it on a pool thread. The sample itself is unused,
                // because Update reads the sensors from the room model.
                this._updateSubscription = this._sensorService.SensorDataObservable.DelaySubscription(TimeSpan.FromSeconds(2.0)).Sample(TimeSpan.FromSeconds(1.0)).ObserveOn(Scheduler.Default).Subscribe(sensors =>
                {
                    this._dataInvalidationTimer?.PostponeTimeout();

                    this.Update();
                });
            }

            if (this._offlineSubscription == null)
            {
                // Each timer emission reruns Update without new data, so readings that have aged
                // past DataMaxAge drop out and the status can fall to Unknown. Errors from the
                // timer are ignored so they do not end the app.
                this._offlineSubscription = this._dataInvalidationTimer.ObserveOn(Scheduler.Default).Subscribe(x =>
                {
                    this.Update();
                }, ex =>
                {
                });
            }

            if (_chartCancellationTokenSource == null)
            {
                _chartCancellationTokenSource = new CancellationTokenSource();

                // Fire-and-forget load of the four preview charts; the continuation reports a
                // fault to crash tracking so it is not lost.
                _ = Task.Run(async () =>
                {
                    const int numDays = 1;
                    const double sampleRateInSeconds = 10.0 * 60.0;

                    // One day at one sample per 600 seconds gives 86400 / 600 = 144 points, and
                    // only the most recent 144 are kept for each chart.
                    var samplesPerDay = (int)(TimeSpan.FromDays(numDays).TotalSeconds / TimeSpan.FromSeconds(sampleRateInSeconds).TotalSeconds);

                    var averageTemperatureList = await _roomService.GetAverageTemperatureListAsync();
                    if (averageTemperatureList != null && averageTemperatureList.Any())
                    {
                        averageTemperatureList = averageTemperatureList.TakeLast(samplesPerDay).ToList();

                        // The scale is widened by 10% of the range on each side: values from 20.0
                        // to 24.0 give a delta of 4.0 and a scale of 19.6 to 24.4. If all values
                        // are equal, the delta is 0 and both ends coincide.
                        var scaleMin = averageTemperatureList.Select(x => x.Item2).Min();
                        var scaleMax = averageTemperatureList.Select(x => x.Item2).Max();
                        var delta = Math.Abs(scaleMax - scaleMin);
                        scaleMin = scaleMin - (delta * 0.1);
                        scaleMax = scaleMax + (delta * 0.1);

                        // The room's lower and upper temperature limits are passed to the preview
                        // as its boundaries.
                        TemperatureChart = MicroChartBuilder.BuildPreview(averageTemperatureList, scaleMin, scaleMax, _roomModel.TemperatureLimitMin, _roomModel.TemperatureLimitMax);
                    }

                    var averageGradientList = await this._roomService.GetTemperatureGradientListAsync();
                    if (averageGradientList != null && averageGradientList.Any() == true)
                    {
                        averageGradientList = averageGradientList.TakeLast(samplesPerDay).ToList();

                        var scaleMin = averageGradientList.Select(x => x.Item2).Min();
                        var scaleMax = averageGradientList.Select(x => x.Item2).Max();
                        // The range is raised to at least 1.0 before padding, so a flat series at
                        // 0.3 still gets a scale of 0.2 to 0.4.
                        var delta = Math.Max(Math.Abs(scaleMax - scaleMin), 1.0);
                        scaleMin -= (delta * 0.1);
                        scaleMax += (delta * 0.1);

                        // Only an upper limit exists for gradients, so the lower boundary is null;
                        // the two velocity charts do the same.
                        GradientChart = MicroChartBuilder.BuildPreview(averageGradientList, scaleMin, scaleMax, null, _roomModel.TemperatureGradientLimit);
                    }

                    var averageVelocityPerHourList = await this._roomService.GetTemperatureVelocityPerHourListAsync();
                    if (averageVelocityPerHourList != null && averageVelocityPerHourList.Any() == true)
                    {
                        averageVelocityPerHourList = averageVelocityPerHourList.TakeLast(samplesPerDay).ToList();

                        // Same padding as the temperature chart, with no 1.0 floor on the range.
                        var scaleMin = averageVelocityPerHourList.Select(x => x.Item2).Min();
                        var scaleMax = averageVelocityPerHourList.Select(x => x.Item2).Max();
                        var delta = Math.Abs(scaleMax - scaleMin);
                        scaleMin -= delta * 0.1;
                        scaleMax += delta * 0.1;

                        VelocityPerHourChart = MicroChartBuilder.BuildPreview(averageVelocityPerHourList, scaleMin, scaleMax, null, _roomModel.TemperatureVelocityPerHourLimit);
                    }

                    var averageVelocityPerDayList = await this._roomService.GetTemperatureVelocityPerDayListAsync();
                    if (averageVelocityPerDayList != null && averageVelocityPerDayList.Any() == true)
                    {
                        averageVelocityPerDayList = averageVelocityPerDayList.TakeLast(samplesPerDay).ToList();

                        var scaleMin = averageVelocityPerDayList.Select(x => x.Item2).Min();
                        var scaleMax = averageVelocityPerDayList.Select(x => x.Item2).Max();
                        var delta = Math.Abs(scaleMax - scaleMin);
                        scaleMin -= delta * 0.1;
                        scaleMax += delta * 0.1;

                        VelocityPerDayChart = MicroChartBuilder.BuildPreview(averageVelocityPerDayList, scaleMin, scaleMax, null, _roomModel.TemperatureVelocityPerDayLimit);
                    }

                }, _chartCancellationTokenSource.Token).ContinueWith(task => Crashes.TrackError(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Each step checks for null and then clears its field, so a second call does nothing and a
        /// later ConnectAsync creates fresh subscriptions and a new chart load.
        /// </summary>
        public void Disconnect()
        {
            if (_chartCancellationTokenSource != null)
            {
                _chartCancellationTokenSource.Cancel();
                _chartCancellationTokenSource = null;
            }

            if (this._updateSubscription != null)
            {
                this._updateSubscription.Dispose();
                this._updateSubscription = null;
            }

            if (this._offlineSubscription != null)
            {
                this._offlineSubscription.Dispose();
                this._offlineSubscription = null;
            }
        }

        /// <summary>
        /// Downloads stored logs from the room's sensors, then refreshes the rate values and the
        /// update time. Returns at once when the room has no sensors, without touching the scanner.
        /// </summary>
        public async Task UpdateAsync(CancellationToken cancellationToken)
        {
            var sensors = _roomModel.Sensors;
            if (sensors == null || sensors.Any() == false)
            {
                return;
            }

            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Bluetooth scanning is stopped first and given 500 ms before the download. The
                // finally block restarts it whether the download succeeded, failed or was
                // cancelled.
                _bleScanner.Stop();

                await Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken);

                await this._sensorService.DownloadLogsAsync(sensors, cancellationToken);

                await this.UpdateByLogsAsync();

                stopwatch.Stop();
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                // Errors, including cancellation thrown by the delay or the download, are reported
                // to crash tracking and not rethrown, so callers see normal completion.
                Crashes.TrackError(ex);
            }
            finally
            {
                await this._bleScanner.StartAsync();
            }
        }

        /// <summary>
        /// Recomputes the live average, the largest gradient and the room status from the current
        /// sensor values. Sensor samples and timer ticks arrive on different pool threads, so one
        /// update runs at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Update()
        {
            // With no sensors the method returns early, so the previous values and status stay as
            // they are.
            var sensors = this._roomModel.Sensors;
            if (sensors == null || sensors.Any() == false)
            {
                return;
            }

            var now = DateTimeOffset.Now;
            var validTemperatures = new List<double> { };
            foreach (var sensor in sensors)
            {
                var sensorData = sensor.Values;
                // Missing or stale readings are skipped; each value that is kept includes the
                // sensor's calibration offset.
                if (sensorData == null || now - sensorData.Timestamp > DataMaxAge)
                {
                    continue;
                }

                validTemperatures.Add(sensor.Values.Temperature + sensor.TemperatureCalibration);
            }

            // With no fresh readings the average is null, which sets the status to Unknown below.
            TemperatureAvg = validTemperatures.Any() ? validTemperatures.Select(x => x).Average() : (double?)null;

            // -- calculate gradient max

            if (sensors.Count > 1)
            {
                var tempGradients = new List<double>();
                // Pairs are formed as (i-1, j) with j >= i, so each unordered pair is visited
                // once: with three sensors, (0,1), (0,2) and (1,2).
                for (var i = 1; i < sensors.Count; i++)
                {
                    var sensorA = sensors[i - 1];
                    var sensorDataA = sensorA.Values;
                    if (sensorDataA == null || now - sensorDataA.Timestamp >= DataMaxAge)
                    {
                        continue;
                    }

                    for (var j = i; j < sensors.Count; j++)
                    {
                        var sensorB = sensors[j];
                        var sensorDataB = sensorB.Values;
                        if (sensorDataB == null || now - sensorDataB.Timestamp >= DataMaxAge)
                        {
                            continue;
                        }

                        var distance = sensorA.GetDistance(sensorB.Id);
                        // Pairs without a known positive distance are skipped, which also keeps
                        // the division below away from zero.
                        if (distance.HasValue && 0.0 < distance.Value)
                        {
                            var temperatureValueA = sensorA.Values.Temperature + sensorA.TemperatureCalibration;
                            var temperatureValueB = sensorB.Values.Temperature + sensorB.TemperatureCalibration;
                            var temperatureDelta = Math.Abs(temperatureValueA - temperatureValueB);
                            // The gradient is the calibrated temperature difference per unit of
                            // distance: 22.0 and 20.5 at distance 3.0 give 1.5 / 3.0 = 0.5.
                            var tempGradient = (1.0 / distance.Value) * temperatureDelta;
                            tempGradients.Add(tempGradient);
                        }
                    }
                }

                if (tempGradients.Any())
                {
                    this.TemperatureGradientAvg = tempGradients.Max();
                }
                else
                {
                    this.TemperatureGradientAvg = null;
                }
            }
            else
            {
                TemperatureGradientAvg = null;
            }

            // A room without a measurable fresh pair ends up at 0.0, so the gradient part of the
            // status test then passes whenever the gradient limit is 0 or more.
            if (TemperatureGradientAvg == null)
            {
                TemperatureGradientAvg = 0.0;
            }

            // Reads the field set above; null means no fresh reading was found in this pass.
            if (this._temperatureAvg == null)
            {
                this.Status = RoomStatus.Unknown;
            }
            else
            {
                // Lifted comparisons against a null limit are false, so a missing temperature or
                // gradient limit gives Error, while a rate that is itself null is not checked.
                if (TemperatureBoundaryMin <= _temperatureAvg &&
                    _temperatureAvg <= TemperatureBoundaryMax &&
                    TemperatureGradientAvg <= TemperatureGradientBoundaryMax &&
                    (TemperatureVelocityPerHourAvg == null || TemperatureVelocityPerHourAvg <= TemperatureVelocityBoundaryPerHourMax) &&
                    (TemperatureVelocityPerDayAvg == null || TemperatureVelocityPerDayAvg <= _temperatureVelocityBoundaryPerDayMax))
                {
                    // Ok needs the average inside both temperature limits and every known
                    // rate at or below its limit.
                    Status = RoomStatus.Ok;
                }
                else
                {
                    Status = RoomStatus.Error;
                }
            }
        }

        /// <summary>
        /// Takes the newest entry of each stored velocity list as the current rate and uses 0 when
        /// a list is null or empty, then copies the logs' update time. An error is reported to
        /// crash tracking and leaves any value already set in this call in place.
        /// </summary>
        private async Task UpdateByLogsAsync()
        {
            try
            {
                var temperatureVelocityPerHourList = await this._roomService.GetTemperatureVelocityPerHourListAsync();
                if (temperatureVelocityPerHourList != null && temperatureVelocityPerHourList.Any())
                {
                    TemperatureVelocityPerHourAvg = temperatureVelocityPerHourList.Last().Item2;
                }
                else
                {
                    TemperatureVelocityPerHourAvg = 0;
                }

                var temperatureVelocityPerDayList = await this._roomService.GetTemperatureVelocityPerDayListAsync();
                if (temperatureVelocityPerDayList != null && temperatureVelocityPerDayList.Any())
                {
                    TemperatureVelocityPerDayAvg = temperatureVelocityPerDayList.Last().Item2;
                }
                else
                {
                    TemperatureVelocityPerDayAvg = 0;
                }

                // Null when the sensor service is null, which makes the display text empty.
                UpdatedAt = _sensorService?.SensorLogsUpdatedAt;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
