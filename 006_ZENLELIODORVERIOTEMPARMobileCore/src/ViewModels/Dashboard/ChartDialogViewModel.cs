/*
 * Builds chart HTML for a dialog that shows one room or sensor series over a chosen number of
 * days. InitializeAsync reads a JSON payload into ChartDialogViewModelArgs, loads the room model,
 * fills the bound titles and status text and then requests a one-day chart. UpdateRange runs
 * BuildChartAsync on a background task and caches the HTML per day count. A request counter makes
 * sure only the newest range request sets HtmlChart and clears IsLoading. BuildChartAsync trims
 * the series to the newest samples, computes axis bounds with GetXAxisMinMax and GetYAxisMinMax,
 * and passes them with the room's warning limits to ChartJsBuilder.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading.Tasks;
	using Core.Common.Extensions;
    using Core.Service.Configuration;
    using Core.Service.RoomService;
	using Core.Service.SensorService;
	using Infrastructure;
	using Models;
	using Newtonsoft.Json;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts;
    using Xamarin.Essentials;

    public class ChartDialogViewModel : ViewModelBase
	{
        private readonly IConfigurationService _configurationService;
		private readonly IRoomService _roomService;
		private readonly ISensorService _sensorService;

        /// <summary>
        /// Chart HTML keyed by day count and filled by UpdateRange. Entries are not removed in this
        /// class, so a range built once is reused for the life of this view model.
        /// </summary>
        private ConcurrentDictionary<int, string> _htmlChartMap = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// Counts the UpdateRange calls; only the newest one shows its chart and ends the loading.
        /// </summary>
        private int _rangeRequest;

        public ChartDialogViewModel(IConfigurationService configurationService, IRoomService roomService, ISensorService sensorService)
		{
            _configurationService = configurationService;
			_roomService = roomService;
			_sensorService = sensorService;
		}
        /// <summary>
        /// Does nothing beyond the base call unless the payload is a JSON string. A JSON null
        /// leaves _args null, and no chart is requested.
        /// </summary>
        public override async Task InitializeAsync(object payload)
        {
            await base.InitializeAsync(payload);

            if (payload is string json)
            {
                // The room is loaded before the first UpdateRange because every chart type reads
                // its warning limits from _roomModel.
                _roomModel = await _roomService.GetRoomAsync();
                _args = JsonConvert.DeserializeObject<ChartDialogViewModelArgs>(json);

                if (_args != null)
                {
                    Title = _args.Title;
					Title2 = _args.Title2;
                    Unit = _args.Unit;
                    // The status line is filled only when the sensor service reports a log update
                    // time. It is formatted in local time with the full-date, short-time pattern.
                    if (_sensorService.SensorLogsUpdatedAt != null)
                        StatusDateDisplay = string.Format("{0} {1:f}", Strings.status_datetime_prefix, _sensorService?.SensorLogsUpdatedAt.Value.LocalDateTime);
                    // Starts with a one-day chart. UpdateRange returns at once, and the chart
                    // arrives later from the background task.
                    UpdateRange(1);
                }
            }
        }
        /// <summary>
        /// Labels for the range choices, read from the localized resources.
        /// </summary>
        public string LocRangeSelection1Day => Strings.time_range_selection_one_day;

		public string LocRangeSelection1Week => Strings.time_range_selection_one_week;

		public string LocRangeSelection2Weeks => Strings.time_range_selection_two_weeks;

        /// <summary>
        /// Set by InitializeAsync and read by UpdateRange and the chart build, so UpdateRange must
        /// be called only after InitializeAsync has read a payload.
        /// </summary>
        private ChartDialogViewModelArgs _args;

        private string _title;

        private RoomModel _roomModel;

        private string _htmlChart;

        private string _unit;

        private string _statusDateDisplay;

        private bool _isLoading;

        private string _title2;

        /// <summary>
        /// These bound properties raise PropertyChanged on every set, even when the value is
        /// unchanged. HtmlChart and IsLoading are set from the background task started in
        /// UpdateRange, not from the caller's thread.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
		public string Title2
        {
            get => _title2;
            set
            {
                _title2 = value;
                RaisePropertyChanged("Title2");
            }
        }
        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                RaisePropertyChanged("Unit");
            }
        }

        public string StatusDateDisplay
        {
            get => _statusDateDisplay;
            set
            {
                _statusDateDisplay = value;
                RaisePropertyChanged("StatusDateDisplay");
            }
        }

        public string HtmlChart
        {
            get => _htmlChart;
            set
            {
                _htmlChart = value;
                RaisePropertyChanged("HtmlChart");
            }
        }

        public bool IsLoading
		{
			get => _isLoading;
            set
			{
				_isLoading = value;
				RaisePropertyChanged("IsLoading");
            }
        }

		/// <summary>
		/// Sets IsLoading at once, then takes a new request number before starting the background
		/// work. Both the task and its continuation capture that number, so each can tell whether a
		/// newer call has replaced it.
		/// </summary>
		public void UpdateRange(int days)
        {
            IsLoading = true;
            var request = System.Threading.Interlocked.Increment(ref _rangeRequest);

			// This call is not awaited, so a second call can run while the first is still going.
			// Only the newest call sets HtmlChart and ends the loading state.
			Task.Run(async () =>
			{
				TimeSpan chartCreationTime = TimeSpan.Zero;
                string html;

                // A day count that was already built is reused, so switching back to an earlier
                // range skips the service calls and the build. The key is only the day count
                // because the args and room model stay fixed after initialization.
                if (_htmlChartMap.ContainsKey(days))
                {
					html = _htmlChartMap[days];
                }
                else
                {
                    var stopwatch = Stopwatch.StartNew();
                    
                    html = await BuildChartAsync(_args, days);
                    // Stored even if a newer request has taken over by now, so later calls for
                    // this range can reuse it.
                    _htmlChartMap[days] = html;

                    // A fresh build adds a fixed 250 ms to the wait below, on top of the
                    // per-platform delay.
                    chartCreationTime = TimeSpan.FromMilliseconds(250);

                    stopwatch.Stop();
                }

                // An older request that finishes late drops its HTML here, so a slow one-day build
                // cannot overwrite a newer range the user picked.
                if (request == _rangeRequest)
                    HtmlChart = html;

                // IsLoading stays true during this wait after HtmlChart is set. On Android, a
                // fresh 7-day build waits 250 + 750 = 1000 ms, while a cached 1-day chart waits
                // only 250 ms. Platforms other than Android and iOS do not wait.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    if (days < 7)
                        await Task.Delay(chartCreationTime + TimeSpan.FromMilliseconds(250));
                    else if (days < 14)
                        await Task.Delay(chartCreationTime + TimeSpan.FromMilliseconds(750));
                    else
                        await Task.Delay(chartCreationTime + TimeSpan.FromMilliseconds(1250));
                }
                else if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    await Task.Delay(chartCreationTime + TimeSpan.FromMilliseconds(250));
                }
            }).ContinueWith((task) =>
            {
                // The continuation runs whether the task faulted or not, so a failed build is
                // reported and still ends the loading state. In that case HtmlChart keeps its
                // previous value.
                if (task.IsFaulted)
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(task.Exception);
                // Only the newest request clears IsLoading, so an earlier task finishing after a
                // newer call does not hide the newer call's loading state.
                if (request == _rangeRequest)
                    IsLoading = false;
            });
		}

        /// <summary>
        /// One-day variant of the overload below.
        /// </summary>
        private async Task<string> BuildChartAsync(ChartDialogViewModelArgs args)
        {
            return await BuildChartAsync(args, 1);
        }
        /// <summary>
        /// Returns null for a chart type that no case handles.
        /// </summary>
        private async Task<string> BuildChartAsync(ChartDialogViewModelArgs args, int days)
        {
            string htmlChart = null;

			// One sample per 600 seconds gives 86400 / 600 = 144 samples per day, so days = 7
			// keeps the newest 1008 entries.
			int samplesPerDay = (int)(TimeSpan.FromDays(1).TotalSeconds / TimeSpan.FromSeconds(600).TotalSeconds);

			switch (args.ChartType)
            {
                case ChartType.RoomTemperature:

                    var averageTemperatureList = await _roomService.GetAverageTemperatureListAsync();
					// TakeLast keeps the newest samples, so the list is assumed to be in time
					// order. A shorter list is kept whole; no list (no logs yet) draws an empty chart.
					averageTemperatureList = (averageTemperatureList ?? new List<Tuple<DateTime, double>>()).TakeLast(days * samplesPerDay).ToList();

                    var averageTemperatureListXAxisScaleMinMax = GetXAxisMinMax(averageTemperatureList, days);
                    // Temperature uses both warning limits, so the Y axis can widen downward and
                    // upward to include them.
                    var averageTemperatureListYAxisScaleMinMax = GetYAxisMinMax(averageTemperatureList, _configurationService.RoomTemperatureLimitMinRangeStart, _configurationService.RoomTemperatureLimitMaxRangeEnd, 2, _roomModel.TemperatureLimitMin, _roomModel.TemperatureLimitMax);

                    var config = new ChartConfig
                    {
                        XAxisScaleMin = averageTemperatureListXAxisScaleMinMax.Item1,
                        XAxisScaleMax = averageTemperatureListXAxisScaleMinMax.Item2,
                        YAxisScaleMin = averageTemperatureListYAxisScaleMinMax.Item1,
                        YAxisScaleMax = averageTemperatureListYAxisScaleMinMax.Item2,
                        YWarningRangeMin = _roomModel.TemperatureLimitMin,
                        YWarningRangeMax = _roomModel.TemperatureLimitMax
                    };
                    htmlChart = ChartJsBuilder.Build(averageTemperatureList, config);
                    break;

                case ChartType.RoomGradient:

                    var averageGradientList = await _roomService.GetTemperatureGradientListAsync();
					averageGradientList = averageGradientList.TakeLast(days * samplesPerDay).ToList();

                    var averageGradientListXAxisScaleMinMax = GetXAxisMinMax(averageGradientList, days);
                    var averageGradientListYAxisScaleMinMax = GetYAxisMinMax(averageGradientList, _configurationService.RoomTemperatureGradientLimitRangeStart, _configurationService.RoomTemperatureGradientLimitRangeEnd, 2, null, _roomModel.TemperatureGradientLimit);

                    // Gradient and velocity charts start the Y axis at 0 and have only an upper
                    // warning limit, so only the maximum from GetYAxisMinMax is used.
                    config = new ChartConfig
                    {
                        XAxisScaleMin = averageGradientListXAxisScaleMinMax.Item1,
                        XAxisScaleMax = averageGradientListXAxisScaleMinMax.Item2,
                        YAxisScaleMin = 0,
                        YAxisScaleMax = averageGradientListYAxisScaleMinMax.Item2,
                        YWarningRangeMin = null,
                        YWarningRangeMax = _roomModel.TemperatureGradientLimit
                    };
                    htmlChart = ChartJsBuilder.Build(averageGradientList, config);
                    break;

                case ChartType.RoomVelocityPerHour:

                    var averageVelocityPerHourList = await _roomService.GetTemperatureVelocityPerHourListAsync();
					averageVelocityPerHourList = averageVelocityPerHourList.TakeLast(days * samplesPerDay).ToList();

                    var averageVelocityPerHourListXAxisScaleMinMax = GetXAxisMinMax(averageVelocityPerHourList, days);
                    var averageVelocityPerHourListYAxisScaleMinMax = GetYAxisMinMax(averageVelocityPerHourList, _configurationService.RoomTemperatureVelocityPerHourLimitRangeStart, _configurationService.RoomTemperatureVelocityPerHourLimitRangeEnd, 2, null, _roomModel.TemperatureVelocityPerHourLimit);

                    config = new ChartConfig
                    {
                        XAxisScaleMin = averageVelocityPerHourListXAxisScaleMinMax.Item1,
                        XAxisScaleMax = averageVelocityPerHourListXAxisScaleMinMax.Item2,
                        YAxisScaleMin = 0,
                        YAxisScaleMax = averageVelocityPerHourListYAxisScaleMinMax.Item2,
                        YWarningRangeMin = null,
                        YWarningRangeMax = _roomModel.TemperatureVelocityPerHourLimit
                    };
                    htmlChart = ChartJsBuilder.Build(averageVelocityPerHourList, config);
                    break;

                case ChartType.RoomVelocityPerDay:

                    var averageVelocityPerDayList = await _roomService.GetTemperatureVelocityPerDayListAsync();
					averageVelocityPerDayList = averageVelocityPerDayList.TakeLast(days * samplesPerDay).ToList();

                    var averageVelocityPerDayListXAxisScaleMinMax = GetXAxisMinMax(averageVelocityPerDayList, days);
                    var averageVelocityPerDayListYAxisScaleMinMax = GetYAxisMinMax(averageVelocityPerDayList, _configurationService.RoomTemperatureVelocityPerDayLimitRangeStart, _configurationService.RoomTemperatureVelocityPerDayLimitRangeEnd, 2, null, _roomModel.TemperatureVelocityPerDayLimit);

                    config = new ChartConfig
                    {
                        XAxisScaleMin = averageVelocityPerDayListXAxisScaleMinMax.Item1,
                        XAxisScaleMax = averageVelocityPerDayListXAxisScaleMinMax.Item2,
                        YAxisScaleMin = 0,
                        YAxisScaleMax = averageVelocityPerDayListYAxisScaleMinMax.Item2,
                        YWarningRangeMin = null,
                        YWarningRangeMax = _roomModel.TemperatureVelocityPerDayLimit
                    };
                    htmlChart = ChartJsBuilder.Build(averageVelocityPerDayList, config);
                    break;

                case ChartType.SensorTemperature:

					// The sensor cases read SensorId from the _args field rather than the args
					// parameter. UpdateRange passes that same object, so the two match there.
					var temperatureLogs = _sensorService.GetTemperatureLogs(_args.SensorId);
					temperatureLogs = temperatureLogs.TakeLast(days * samplesPerDay).ToList();

					var temperatureLogsXAxisScaleMinMax = GetXAxisMinMax(temperatureLogs, days);
                    var temperatureLogsYAxisScaleMinMax = GetYAxisMinMax(temperatureLogs, _configurationService.RoomTemperatureLimitMinRangeStart, _configurationService.RoomTemperatureLimitMaxRangeEnd, 2, _roomModel.TemperatureLimitMin, _roomModel.TemperatureLimitMax);

                    config = new ChartConfig
                    {
                        XAxisScaleMin = temperatureLogsXAxisScaleMinMax.Item1,
                        XAxisScaleMax = temperatureLogsXAxisScaleMinMax.Item2,
                        YAxisScaleMin = temperatureLogsYAxisScaleMinMax.Item1,
                        YAxisScaleMax = temperatureLogsYAxisScaleMinMax.Item2,
                        YWarningRangeMin = _roomModel.TemperatureLimitMin,
                        YWarningRangeMax = _roomModel.TemperatureLimitMax
                    };
                    htmlChart = ChartJsBuilder.Build(temperatureLogs, config);
                    break;

                case ChartType.SensorHumidity:

                    var humidityLogs = _sensorService.GetHumidityLogs(_args.SensorId);
					humidityLogs = humidityLogs.TakeLast(days * samplesPerDay).ToList();

					var humidityLogsXAxisScaleMinMax = GetXAxisMinMax(humidityLogs, days);
                    var humidityLogsYAxisScaleMinMax = GetYAxisMinMax(humidityLogs, _configurationService.RoomHumidityLimitMinRangeStart, _configurationService.RoomHumidityLimitMaxRangeEnd, 2, _roomModel.HumidityLimitMin, _roomModel.HumidityLimitMax);

                    config = new ChartConfig
                    {
                        XAxisScaleMin = humidityLogsXAxisScaleMinMax.Item1,
                        XAxisScaleMax = humidityLogsXAxisScaleMinMax.Item2,
                        YAxisScaleMin = humidityLogsYAxisScaleMinMax.Item1,
                        YAxisScaleMax = humidityLogsYAxisScaleMinMax.Item2,
                        YWarningRangeMin = _roomModel.HumidityLimitMin,
                        YWarningRangeMax = _roomModel.HumidityLimitMax
                    };
					htmlChart = ChartJsBuilder.Build(humidityLogs, config);
					break;
            }

            return htmlChart;
        }

        /// <summary>
        /// X axis ends at the top of the hour after the newest sample and starts exactly `days`
        /// earlier. Example: newest sample 14:37 with days = 7 gives 15:00 today back to 15:00
        /// seven days ago. An empty list ends the axis at the hour after now.
        /// </summary>
        private Tuple<DateTime, DateTime> GetXAxisMinMax(IList<Tuple<DateTime, double>> data, int days)
        {
            // The last element is taken as the newest sample, which matches the TakeLast trimming
            // in BuildChartAsync.
            DateTime firstLogDate = data.LastOrDefault()?.Item1 ?? DateTime.Now;
            // Rebuilding the date without minutes and seconds keeps its Kind, so both axis ends
            // stay local or UTC like the sample.
            DateTime xAxixScaleMaxDate = new DateTime(firstLogDate.Year, firstLogDate.Month, firstLogDate.Day, firstLogDate.Hour, 0, 0, firstLogDate.Kind) + TimeSpan.FromHours(1);
            DateTime xAxixScaleMinDate = xAxixScaleMaxDate - TimeSpan.FromDays(days);
            return new Tuple<DateTime, DateTime>(xAxixScaleMinDate, xAxixScaleMaxDate);
        }

        /// <summary>
        /// Rounds the data range outward to multiples of `offset`, clamps it to the configured
        /// absolute range, then widens it so the warning limits stay visible. An empty list counts
        /// as 0.
        /// </summary>
        private Tuple<double, double> GetYAxisMinMax(IList<Tuple<DateTime, double>> data, double absoluteMin, double absoluteMax, int offset, double? warningMin, double? warningMax)
        {
            // DefaultIfEmpty makes an empty series count as 0 instead of letting Min throw.
            var temperatureMin = data.Select(x => x.Item2).DefaultIfEmpty().Min();
            // The cast truncates toward zero, then the value steps one offset down. With offset 2,
            // a minimum of 19.3 gives (int)9.65 = 9, so 18 - 2 = 16. A minimum of -3.5 gives
            // (int)-1.75 = -1, so -2 - 2 = -4.
            double yAxisScaleMin = (int) (temperatureMin / offset) * offset - offset;
            yAxisScaleMin = Math.Max(yAxisScaleMin, absoluteMin);

            // The limit widens the axis after the clamp, so the axis can go below absoluteMin. The
            // cast applies to the limit before the integer division: warningMin 18.5 gives 18 / 2
            // = 9, so 18 - 2 = 16.
            if (warningMin != null)
            {
                yAxisScaleMin = Math.Min(yAxisScaleMin, ((int)warningMin.Value / offset) * offset - offset);
            }

            var temperatureMax = data.Select(x => x.Item2).DefaultIfEmpty().Max();
            // A maximum that is already a multiple of the offset still gets one step of headroom.
            // A maximum of 24 gives 12 * 2 + 2 = 26, and 23.8 gives 11 * 2 + 2 = 24.
            double yAxisScaleMax = (int) (temperatureMax / offset) * offset + offset;
            yAxisScaleMax = Math.Min(yAxisScaleMax, absoluteMax);

            // As with the minimum, the upper warning limit is applied after the clamp, so it can
            // push the axis past absoluteMax.
            if (warningMax != null)
            {
                yAxisScaleMax = Math.Max(yAxisScaleMax, ((int) warningMax.Value / offset) * offset + offset);
            }

            return new Tuple<double, double>(yAxisScaleMin, yAxisScaleMax);
        }
    }

    /// <summary>
    /// Shape of the JSON payload that InitializeAsync deserializes. SensorId is read only by the
    /// sensor chart types, and ChartType picks the case in BuildChartAsync.
    /// </summary>
    public class ChartDialogViewModelArgs
    {
        public ChartType ChartType { get; set; }
        public string SensorId { get; set; }
		public string Title2 { get; set; }
        public string Title { get; set; }
        public string Unit { get; set; }
    }
}
