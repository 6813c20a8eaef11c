using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService
{
    /// <summary>
    /// Defines the <see cref="RoomService" />
    /// </summary>
    public class RoomService : IRoomService
    {
        /// <summary>
        /// Defines the interval of the sensor logs in seconds
        /// </summary>
        private const long SensorLogTimerIntervallSeconds = 600;

        /// <summary>
        /// Defines the _database
        /// </summary>
        private readonly IDatabase _database;

        /// <summary>
        /// Defines the _sensorService
        /// </summary>
        private readonly ISensorService _sensorService;

        /// <summary>
        /// Defines the _roomModel
        /// </summary>
        private RoomModel _roomModel;

        /// <summary>
        /// Defines the _averageTemperatureListCache
        /// </summary>
        private readonly Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>> _averageTemperatureListCache = new Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>>();

        /// <summary>
        /// Defines the _temperatureGradientListCache
        /// </summary>
        private readonly Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>> _temperatureGradientListCache = new Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>>();

        /// <summary>
        /// Defines the _temperatureVelocityPerHourList
        /// </summary>
        private readonly Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>> _temperatureVelocityPerHourList = new Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>>();

        /// <summary>
        /// Defines the _temperatureVelocityPerDayList
        /// </summary>
        private readonly Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>> _temperatureVelocityPerDayList = new Dictionary<DateTimeOffset, List<Tuple<DateTime, double>>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RoomService"/> class.
        /// </summary>
        /// <param name="database">The database<see cref="IDatabase"/></param>
        /// <param name="sensorService">The sensorService<see cref="ISensorService"/></param>
        public RoomService(IDatabase database, ISensorService sensorService)
        {
            _database = database;
            _sensorService = sensorService;
        }

        /// <summary>
        /// The GetRoomAsync
        /// </summary>
        /// <returns>The <see cref="Task{RoomModel}"/></returns>
        public async Task<RoomModel> GetRoomAsync()
        {
            // The first call reads the database; later calls return the same instance until a
            // successful SaveRoomAsync replaces it.
            if (_roomModel == null)
            {
                _roomModel = await Task.Run(() =>
                {
                    var result = _database.ReadRoom();
                    // Sensors are resolved by id from the sensor service. Ids with no known sensor
                    // are skipped, so Sensors can be shorter than SensorIds.
                    if (result?.SensorIds != null && result.SensorIds.Any())
                    {
                        var sensorList = new List<SensorModel>();
                        var sensors = _sensorService.Sensors;
                        foreach (var sensorId in result.SensorIds)
                        {
                            var sensor = sensors.FirstOrDefault(x => string.Equals(x.Id, sensorId));
                            if (sensor != null)
                            {
                                sensorList.Add(sensor);
                            }
                        }

                        result.Sensors = sensorList;
                    }

                    return result;
                });
            }

            return _roomModel;
        }

        /// <summary>
        /// The SaveRoomAsync
        /// </summary>
        /// <param name="model">The model<see cref="RoomModel"/></param>
        /// <returns>The <see cref="Task{bool}"/></returns>
        public async Task<bool> SaveRoomAsync(RoomModel model)
        {
            // The cached model is replaced only when the database write succeeds.
            var success = await Task.Run(() => _database.CreateOrUpdate(model));
            if (success)
            {
                this._roomModel = model;
            }

            return success;
        }

        /// <summary>
        /// The DeleteSensor
        /// </summary>
        /// <param name="sensorId">The sensorId<see cref="string"/></param>
        /// <returns>The <see cref="Task{RoomModel}"/></returns>
        public async Task<RoomModel> DeleteSensor(string sensorId)
        {
            // Expects the room to be loaded already by GetRoomAsync or SaveRoomAsync, because
            // _roomModel is dereferenced directly.
            if (!string.IsNullOrEmpty(sensorId) && _roomModel.SensorIds.Contains(sensorId))
            {
                // remove it from service
                _sensorService.RemoveAll(new[] { sensorId });

                _roomModel.Sensors = _roomModel.Sensors.Where(x => x.Id != sensorId).ToList();
                await SaveRoomAsync(_roomModel);
                // Returns the cached instance just stored by a successful save; the database is
                // not read again.
                _roomModel = await GetRoomAsync();
            }

            return _roomModel;
        }

        /// <summary>
        /// Gets the average temperature list.
        /// </summary>
        /// <returns>The <see cref="Task{List}"/> or null if no measurements were available.</returns>
        public async Task<IList<Tuple<DateTime, double>>> GetAverageTemperatureListAsync()
        {
            List<Tuple<DateTime, double>> result = null;
            var sensorLogsUpdatedAt = _sensorService.SensorLogsUpdatedAt;
            if (sensorLogsUpdatedAt.HasValue)
            {
                // The cache is keyed by the log update time, so a new update misses the cache.
                // Older entries stay in this dictionary.
                if (this._averageTemperatureListCache.ContainsKey(sensorLogsUpdatedAt.Value))
                {
                    result = this._averageTemperatureListCache[sensorLogsUpdatedAt.Value];
                }
                else
                {
                    // Assumption: all sensors has the same count of measurements (because this values are all gained with the current started).
                    // and the timestamps are roughly the same.
                    // Is the Assumption wrong this service need to be changed and rebuilded with regard to the actual data on screen first.
                    result = new List<Tuple<DateTime, double>>();

                    var sensorLogList = new List<IList<SensorDataLogModel>>();
                    RoomModel room = await this.GetRoomAsync();
                    foreach (var sensorId in room?.SensorIds ?? new List<string>())
                    {
                        var logs = this._sensorService.GetLogs(sensorId);
                        sensorLogList.Add(logs);
                    }

                    int sensorCount = sensorLogList.Count;
                    // Sample count is the longest log, so sensors with fewer samples drop out of
                    // the later averages. A room without sensor ids gives no samples.
                    int sampleCount = sensorLogList.Select(x => x.Count).DefaultIfEmpty().Max();
                    var sampleTimestampBase = sensorLogsUpdatedAt.Value.LocalDateTime;
                    for (int i = 0; i < sampleCount; i++)
                    {
                        double sum = 0;
                        int cnt = 0;

                        for (int j = 0; j < sensorCount; j++)
                        {
                            // Each point averages only the sensors that have sample i.
                            if (i < sensorLogList[j].Count)
                            {
                                sum += sensorLogList[j][i].Temperature;
                                cnt++;
                            }
                        }

                        double avg = sum / cnt;
                        // Sample i is placed (sampleCount - i) intervals before the update time.
                        // For example, with 3 samples and an update at 12:30, the points fall at
                        // 12:00, 12:10 and 12:20.
                        DateTime timestamp = sampleTimestampBase - TimeSpan.FromSeconds(SensorLogTimerIntervallSeconds * (sampleCount - i));
                        result.Add(new Tuple<DateTime, double>(timestamp, avg));
                    }

                    // do not cache empty values, because on cold start the first retrieval generates an empty list.
                    if (result.Any())
                    {
                        this._averageTemperatureListCache[sensorLogsUpdatedAt.Value] = result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the temperature gradient list.
        /// </summary>
        /// <returns>The <see cref="Task{List}"/> or null if less than 2 sensors were in the room.</returns>
        public async Task<IList<Tuple<DateTime, double>>> GetTemperatureGradientListAsync()
        {
            List<Tuple<DateTime, double>> result = new List<Tuple<DateTime, double>>();

            try
            {
              RoomModel room = await this.GetRoomAsync();
              var sensorIds = room.SensorIds;
              // A gradient needs a pair of sensors; with 0 or 1 sensors an empty list is returned.
              if (1 < sensorIds.Count)
              {
                  var sensorLogsUpdatedAt = this._sensorService.SensorLogsUpdatedAt;
                  if (sensorLogsUpdatedAt.HasValue)
                  {
                      if (this._temperatureGradientListCache.ContainsKey(sensorLogsUpdatedAt.Value))
                      {
                          result = this._temperatureGradientListCache[sensorLogsUpdatedAt.Value];
                      }
                      else
                      {
                          // remove all previous caches, because sensor logs are updated, so the old values are out-of-date
                          this._temperatureGradientListCache.Clear();

                          // Assumption: all sensors has the same count of measurements (because this values are all gained with the current started).
                          // and the timestamps are roughly the same.
                          // Is the Assumption wrong this service need to be changed and rebuilded with regard to the actual data on screen first.

                          var sensorLogList = new List<IList<SensorDataLogModel>>();
                          foreach (var sensorId in sensorIds)
                          {
                              var logs = this._sensorService.GetLogs(sensorId);
                              sensorLogList.Add(logs);
                          }

                          int sampleCount = sensorLogList.Select(x => x.Count).Max();
                          var sampleTimestampBase = sensorLogsUpdatedAt.Value.LocalDateTime;
                          for (int sampleNo = 0; sampleNo < sampleCount; sampleNo++)
                          {
                              DateTime timestamp = sampleTimestampBase - TimeSpan.FromSeconds(SensorLogTimerIntervallSeconds * (sampleCount - sampleNo));

                              double gradientValue = 0;
                              // Visits every unordered pair (i-1, j) with i-1 < j exactly once.
                              // The point value is the steepest pair: |t1 - t2| / distance, e.g.
                              // 1.5 degrees over a distance of 3 gives 0.5.
                              for (int i = 1; i < sensorIds.Count; i++)
                              {
                                  string baseSensorId = sensorIds[i - 1];
                                  var baseSensor = _sensorService.Sensors.First(x => x.Id == baseSensorId);
                                  var baseSensorValues = sensorLogList[i - 1];
                                  for (int j = i; j < sensorIds.Count; j++)
                                  {
                                      var sensorId = sensorIds[j];
                                      var sensor = _sensorService.Sensors.First(x => x.Id == sensorId);
                                      var sensorValues = sensorLogList[j];

                                      var distance = baseSensor.GetDistance(sensorId);
                                      // Pairs without a positive distance are skipped; if none
                                      // qualify, the point is 0.
                                      if (0 < distance)
                                      {
                                          // Indexes each log by sampleNo. A shorter log throws
                                          // here, and the catch below returns the points built so
                                          // far, uncached.
                                          double t1 = baseSensorValues[sampleNo].Temperature + baseSensor.TemperatureCalibration;
                                          double t2 = sensorValues[sampleNo].Temperature + sensor.TemperatureCalibration;
                                          double temperatureDelta = Math.Abs(t1 - t2);
                                          double gradient = 1.0 / distance.Value * temperatureDelta;
                                          gradientValue = Math.Max(gradientValue, gradient);
                                      }
                                  }
                              }

                              result.Add(new Tuple<DateTime, double>(timestamp, gradientValue));
                          }

                          // do not cache empty values, because on cold start the first retrieval generates an empty list.
                          if (result.Any())
                          {
                              this._temperatureGradientListCache[sensorLogsUpdatedAt.Value] = result;
                          }
                      }
                  }
              }
            }
            catch (Exception)
            {
                // ignore any error
            }

            return result;
        }

        /// <summary>
        /// Gets the temperature velocity per hour list.
        /// </summary>
        /// <returns>The <see cref="Task{List}"/> or null if no data is available.</returns>
        public async Task<IList<Tuple<DateTime, double>>> GetTemperatureVelocityPerHourListAsync()
        {
            List<Tuple<DateTime, double>> result = new List<Tuple<DateTime, double>>();
            var sensorLogsUpdatedAt = this._sensorService.SensorLogsUpdatedAt;
            if (sensorLogsUpdatedAt.HasValue)
            {
                if (this._temperatureVelocityPerHourList.ContainsKey(sensorLogsUpdatedAt.Value))
                {
                    result = this._temperatureVelocityPerHourList[sensorLogsUpdatedAt.Value];
                }
                else
                {
                    // 3600 / 600 = 6 samples per hour window; the day window is 86400 / 600 = 144.
                    int sampleWindow = (int)(TimeSpan.FromHours(1).TotalSeconds / SensorLogTimerIntervallSeconds);
                    result = await this.GetTemperatureVelocityListAsync(sampleWindow);

                    // do not cache empty values, because on cold start the first retrieval generates an empty list.
                    if (result != null && result.Any())
                    {
                        this._temperatureVelocityPerHourList[sensorLogsUpdatedAt.Value] = result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the temperature velocity per day list.
        /// </summary>
        /// <returns>The <see cref="Task{List}"/> or null if no data is available.</returns>
        public async Task<IList<Tuple<DateTime, double>>> GetTemperatureVelocityPerDayListAsync()
        {
            List<Tuple<DateTime, double>> result = new List<Tuple<DateTime, double>>();
            var sensorLogsUpdatedAt = this._sensorService.SensorLogsUpdatedAt;
            if (sensorLogsUpdatedAt.HasValue)
            {
                if (this._temperatureVelocityPerDayList.ContainsKey(sensorLogsUpdatedAt.Value))
                {
                    result = this._temperatureVelocityPerDayList[sensorLogsUpdatedAt.Value];
                }
                else
                {
                    int sampleWindow = (int)(TimeSpan.FromDays(1).TotalSeconds / SensorLogTimerIntervallSeconds);
                    result = await this.GetTemperatureVelocityListAsync(sampleWindow);

                    // do not cache empty values, because on cold start the first retrieval generates an empty list.
                    if (result != null && result.Any())
                    {
                        this._temperatureVelocityPerDayList[sensorLogsUpdatedAt.Value] = result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the temperature velocity per day.
        /// </summary>
        /// <returns>The <see cref="Task{List}"/> or null if no data is available.</returns>
        private async Task<List<Tuple<DateTime, double>>> GetTemperatureVelocityListAsync(int sampleWindow)
        {
            List<Tuple<DateTime, double>> result = new List<Tuple<DateTime, double>>();
            var sensorLogsUpdatedAt = this._sensorService.SensorLogsUpdatedAt;
            if (sensorLogsUpdatedAt.HasValue)
            {
                // Assumption: all sensors has the same count of measurements and (because this values are all gained with the current started).
                // and the timestamps are roughly the same.
                // Is the Assumption wrong this service need to be changed and rebuilded with regard to the actual data on screen first.
                RoomModel room = await this.GetRoomAsync();
                var sensorIds = room?.SensorIds ?? new List<string>();
                int sensorCount = sensorIds.Count;
                var sensorLogList = new List<List<SensorDataLogModel>>();
                foreach (var sensorId in sensorIds)
                {
                    var logs = this._sensorService.GetLogs(sensorId);
                    sensorLogList.Add(logs);
                }

                int sampleCount = sensorLogList.Select(x => x.Count).DefaultIfEmpty().Max();
                var sampleTimestampBase = sensorLogsUpdatedAt.Value.LocalDateTime;
                // Walks back from the newest sample and yields sampleCount - sampleWindow points.
                // For example, 10 samples with a window of 6 give i = 9..6, so 4 points.
                for (int i = sampleCount - 1; 0 <= i - sampleWindow; i--)
                {
                    double minTemperature = double.MaxValue;
                    double maxTemperature = double.MinValue;
                    for (int j = 0; j < sensorCount; j++)
                    {
                        var sensorLogs = sensorLogList[j];
                        if (sensorLogs != null)
                        {
                            var idx = i - sampleWindow;
                            // idx + sampleWindow equals i, so the sensor must have sample i. The
                            // range covers samples idx..i-1.
                            if (idx + sampleWindow < sensorLogs.Count)
                            {
                                var range = sensorLogs.GetRange(idx, sampleWindow);
                                var min = range.Min(x => x.Temperature);
                                var max = range.Max(x => x.Temperature);
                                minTemperature = Math.Min(minTemperature, min);
                                maxTemperature = Math.Max(maxTemperature, max);
                            }
                        }
                    }

                    // The velocity is the spread between the lowest and highest temperature of all
                    // sensors inside the window.
                    double velocity = Math.Abs(maxTemperature - minTemperature);
                    // The first point is stamped at the update time and each earlier one an
                    // interval before it; the list is reversed so it runs oldest first.
                    result.Add(new Tuple<DateTime, double>(sampleTimestampBase, velocity));
                    sampleTimestampBase -= TimeSpan.FromSeconds(SensorLogTimerIntervallSeconds);
                }
            }

            result.Reverse();
            return result;
        }
    }
}
