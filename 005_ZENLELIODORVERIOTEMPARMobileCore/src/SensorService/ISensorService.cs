/*
 * Declares a sensor store that keeps the current sensor list and exposes list changes and incoming
 * sensor data as observables. It downloads logs for chosen sensors and reads them back per sensor
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService
{
    public interface ISensorService
    {
        IList<SensorModel> Sensors { get; }
        IObservable<IList<SensorModel>> SensorsObservable { get; }
        IObservable<SensorDataModel> SensorDataObservable { get; }
        void Update(SensorModel sensor);
        void Update(SensorDataModel sensorData);
        /// <summary>
        /// Async and cancellable, unlike the log getters below, which return lists directly.
        /// </summary>
        Task DownloadLogsAsync(IList<SensorModel> sensors, CancellationToken cancellationToken);
        List<SensorDataLogModel> GetLogs(string sensorId);
        List<Tuple<DateTime, double>> GetTemperatureLogs(string sensorId);
        List<Tuple<DateTime, double>> GetHumidityLogs(string sensorId);
        /// <summary>
        /// Nullable, so callers must allow for no timestamp.
        /// </summary>
        DateTimeOffset? SensorLogsUpdatedAt { get; }
        void RemoveAll(string[] sensorIds);
    }
}
