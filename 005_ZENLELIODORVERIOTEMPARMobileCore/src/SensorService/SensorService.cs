/*
 * Keeps an in-memory list of sensors loaded from the database and publishes it, and each incoming
 * reading, through observables. Readings come in through Update, which saves them and adds a cache
 * entry for an unknown sensor. DownloadLogsAsync either pushes log-interval updates to the devices
 * or downloads their logs and records when that happened. The chart methods use that recorded time
 * to place each stored log entry on a time axis.
 */
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService
{
    #region Usings

    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Extensions;

    #endregion

    public class SensorService : ISensorService
    {
        #region Fields

        /// <summary>
        /// The database is the store behind every cache change, and the source for logs and usage.
        /// </summary>
        private readonly IDatabase _database;
        private readonly ITempoDiscDeviceManager _tempoDiscDeviceManager;
        /// <summary>
        /// The single cached list, filled once in the constructor; Update and RemoveAll change it
        /// in place.
        /// </summary>
        private readonly List<SensorModel> _sensors;
        /// <summary>
        /// Starts with the same list instance as _sensors, so each OnNext republishes that live
        /// list, and a new subscriber gets it at once.
        /// </summary>
        private readonly BehaviorSubject<IList<SensorModel>> _sensorsSubject;
        /// <summary>
        /// New subscribers get default(SensorDataModel) until the first reading arrives through
        /// Update.
        /// </summary>
        private readonly BehaviorSubject<SensorDataModel> _sensorDataSubject;

        #endregion

        #region Constructor

        public SensorService(IDatabase database, ITempoDiscDeviceManager tempoDiscDeviceManager)
        {
            _database = database;
            _tempoDiscDeviceManager = tempoDiscDeviceManager;
            List<SensorModel> sensors = _database.ReadSensors().ToList();
            _sensors = sensors;
            _sensorsSubject = new BehaviorSubject<IList<SensorModel>>(sensors);
            _sensorDataSubject = new BehaviorSubject<SensorDataModel>(default(SensorDataModel));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the sensor, then republishes the cached list as it stands, so subscribers can
        /// refresh.
        /// </summary>
        public void Update(SensorModel sensor)
        {
            _database.CreateOrUpdate(sensor);
            _sensorsSubject.OnNext(_sensors);
        }

        public void Update(SensorDataModel sensorDataModel)
        {
            _database.CreateOrUpdate(sensorDataModel);
            // SingleOrDefault throws if two cached sensors share this Id.
            SensorModel sensorModel = _sensors
                .SingleOrDefault(x => string.Equals(x.Id, sensorDataModel.SensorId));
            if (sensorModel == null)
            {
                sensorModel = new SensorModel(sensorDataModel.SensorId, sensorDataModel.DeviceId);
                sensorModel.Update(sensorDataModel);
                _database.CreateOrUpdate(sensorModel);
                _sensors.Add(sensorModel);
                _sensorsSubject.OnNext(_sensors);
            }
            else
            {
                // Taken before sensorModel.Update so it reflects the old state: no interval
                // timestamp yet, a changed interval, or an empty device id.
                bool updateSensor = !sensorModel.LogIntervalTimestamp.HasValue
                    || sensorModel.LogInterval != sensorDataModel.LogInterval
                    || Guid.Empty.Equals(sensorModel.DeviceId);
                sensorModel.Update(sensorDataModel);
                // The sensor is saved only when one of those changes happened and the update left
                // a timestamp. Otherwise the change stays in memory only.
                if (updateSensor && sensorModel.LogIntervalTimestamp.HasValue)
                {
                    _database.CreateOrUpdate(sensorModel);
                }
            }
            // Published in both branches, after the sensor is saved.
            _sensorDataSubject.OnNext(sensorDataModel);
        }

        /// <summary>
        /// Works in one of two modes. If any sensor's LogInterval is not 600, it only asks each
        /// device to update its log interval and downloads nothing. Otherwise it downloads every
        /// sensor's logs. Devices are handled one after another. Any exception is rethrown, which
        /// stops the loop for the sensors after it.
        /// </summary>
        public async Task DownloadLogsAsync(IList<SensorModel> sensors, CancellationToken cancellationToken)
        {
            if (sensors != null && sensors.Any())
            {
                if (sensors.Any(x => 600 != x.LogInterval))
                {
                    foreach (SensorModel sensor in sensors)
                    {
                        try
                        {
                            // ToTask ties the retried observable to cancellationToken, so
                            // cancelling ends the wait with a TaskCanceledException.
                            await _tempoDiscDeviceManager.UpdateLogInterval(sensor.DeviceId)
                                .RetryWithBackoff(nameof(_tempoDiscDeviceManager.UpdateLogInterval), 3, TimeSpan.FromMilliseconds(1000))
                                .ToTask(cancellationToken);
                        }
                        catch (TaskCanceledException exception)
                        {
                            throw;
                        }
                        catch (Exception exception)
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // Results are collected first and saved only after every download has worked.
                    // A failure part-way saves nothing. Two sensors with the same Id keep only the
                    // later result.
                    Dictionary<string, List<SensorDataLogModel>> downloadResults =
                        new Dictionary<string, List<SensorDataLogModel>>();
                    foreach (SensorModel sensor in sensors)
                    {
                        try
                        {
                            List<SensorDataLogModel> sensorLogs = await _tempoDiscDeviceManager
                                .DownloadTemperatureLogs(sensor.Id, sensor.DeviceId)
                                .RetryWithBackoff(nameof(_tempoDiscDeviceManager.DownloadTemperatureLogs), 3, TimeSpan.FromMilliseconds(1000))
                                .ToTask(cancellationToken);
                            downloadResults[sensor.Id] = sensorLogs;
                        }
                        catch (BleException ex)
                        {
                            throw;
                        }
                        catch (TaskCanceledException exception)
                        {
                            throw;
                        }
                        catch (Exception exception)
                        {
                            throw;
                        }
                    }
                    if (downloadResults.Any())
                    {
                        foreach (List<SensorDataLogModel> sensorLogs in downloadResults.Values)
                        {
                            _database.CreateOrUpdate(sensorLogs);
                        }
                        // Stamps the download time. The chart methods count backwards from this
                        // time.
                        UsageModel usage = _database.ReadUsage();
                        usage.LastSensorLogUpdate = DateTimeOffset.Now;
                        _database.CreateOrUpdate(usage);
                    }
                }
            }
        }

        public List<SensorDataLogModel> GetLogs(string sensorId)
        {
            return _database.ReadSensorDataLog(sensorId);
        }

        /// <summary>
        /// Gives each entry the time endDateTime − 600 s × (Count − i), so entries are 600 s apart
        /// and the newest is 600 s before the last update. Example: three logs, update at 12:00,
        /// giving 11:30, 11:40 and 11:50. Returns an empty list when no update time is stored.
        /// </summary>
        public List<Tuple<DateTime, double>> GetTemperatureLogs(string sensorId)
        {
            List<Tuple<DateTime, double>> data = new List<Tuple<DateTime, double>>();
            if (SensorLogsUpdatedAt.HasValue)
            {
                DateTime endDateTime = SensorLogsUpdatedAt.Value.LocalDateTime;
                List<SensorDataLogModel> sensorLogs = GetLogs(sensorId);
                for (int i = 0; i < sensorLogs.Count; i++)
                {
                    DateTime label = endDateTime - TimeSpan.FromSeconds(600 * (sensorLogs.Count - i));
                    double yValue = sensorLogs[i].Temperature;
                    data.Add(new Tuple<DateTime, double>(label, yValue));
                }
            }
            return data;
        }

        /// <summary>
        /// Uses the same time placement as GetTemperatureLogs, but with Humidity values.
        /// </summary>
        public List<Tuple<DateTime, double>> GetHumidityLogs(string sensorId)
        {
            List<Tuple<DateTime, double>> data = new List<Tuple<DateTime, double>>();
            if (SensorLogsUpdatedAt.HasValue)
            {
                DateTime endDateTime = SensorLogsUpdatedAt.Value.LocalDateTime;
                List<SensorDataLogModel> sensorLogs = GetLogs(sensorId);
                for (int i = 0; i < sensorLogs.Count; i++)
                {
                    DateTime label = endDateTime - TimeSpan.FromSeconds(600 * (sensorLogs.Count - i));
                    double yValue = sensorLogs[i].Humidity;
                    data.Add(new Tuple<DateTime, double>(label, yValue));
                }
            }
            return data;
        }

        /// <summary>
        /// Reads the usage record again on each access and returns null when there is none.
        /// </summary>
        public DateTimeOffset? SensorLogsUpdatedAt
        {
            get
            {
                DateTimeOffset? lastUpdate = default(DateTimeOffset?);
                UsageModel usage = _database?.ReadUsage();
                if (usage != null)
                {
                    lastUpdate = usage.LastSensorLogUpdate;
                }
                return lastUpdate;
            }
        }

        public void RemoveAll(string[] sensorIds)
        {
            // A null or empty array does nothing and publishes nothing.
            if (sensorIds != null && sensorIds.Any())
            {
                foreach (string sensorId in sensorIds)
                {
                    SensorModel sensor = _sensors.SingleOrDefault(x => string.Equals(x.Id, sensorId));
                    // Only what was actually deleted leaves the cache; the remaining sensors keep
                    // their instances, which the room and the dashboard hold.
                    if (sensor != null && _database.Delete(sensor))
                    {
                        _sensors.Remove(sensor);
                    }
                }
                // Published once after all removals, even if none of them worked.
                _sensorsSubject.OnNext(_sensors);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the live cached list, not a copy.
        /// </summary>
        public IList<SensorModel> Sensors => _sensors;
        public IObservable<IList<SensorModel>> SensorsObservable => _sensorsSubject;
        public IObservable<SensorDataModel> SensorDataObservable => _sensorDataSubject;

        #endregion
    }
}
