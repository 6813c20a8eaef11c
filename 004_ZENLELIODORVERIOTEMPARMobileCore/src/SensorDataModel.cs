/*
 * Immutable snapshot of one live sensor reading, with signal strength, battery level and the
 * sensor's logging settings, timestamped either by the caller or at construction.
 */
using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class SensorDataModel
    {
        public SensorDataModel(DateTimeOffset timestamp, string sensorId, Guid deviceId, int rssi, double temperature, double humidity, uint batteryLevel, uint logInterval, uint logCount)
        {
            Timestamp = timestamp;
            // Readings are always recorded in Celsius, whatever unit a room displays.
            TemperatureUnit = TemperatureUnit.Celsius;
            SensorId = sensorId;
            DeviceId = deviceId;
            RSSI = rssi;
            Temperature = temperature;
            Humidity = humidity;
            BatteryLevel = batteryLevel;
            LogInterval = logInterval;
            LogCount = logCount;
        }

        /// <summary>
        /// Stamps the reading with the current local time.
        /// </summary>
        public SensorDataModel(string sensorId, Guid deviceId, int rssi, double temperature, double humidity, uint batteryLevel, uint logInterval, uint logCount)
            : this(DateTimeOffset.Now, sensorId, deviceId, rssi, temperature, humidity, batteryLevel, logInterval, logCount)
        {
        }

        /// <summary>
        /// Id joins sensor id and timestamp ticks, so two readings of one sensor with identical
        /// ticks share an Id.
        /// </summary>
        public string Id => $"{SensorId}:{Timestamp.Ticks}";
        public DateTimeOffset Timestamp { get; }
        public TemperatureUnit TemperatureUnit { get; }
        public string SensorId { get; }
        public Guid DeviceId { get; }
        public int RSSI { get; }
        public double Temperature { get; }
        public double Humidity { get; }
        public uint BatteryLevel { get; }
        public uint LogInterval { get; }
        public uint LogCount { get; }
    }
}
