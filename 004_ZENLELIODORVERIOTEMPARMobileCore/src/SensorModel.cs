/*
 * Holds one sensor's identity, calibration, logging interval, latest reading and distances to
 * other sensors. Update takes each new reading, tracking when the current log interval was first
 * seen and adopting a device id only if none is set. SensorModelComparer treats sensors as equal
 * by Id alone.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class SensorModel
    {
        public const uint DefaultLogInterval = 600u;

        // Key = Other Sensor ID, Value = Distance To Other Sensor
        public Dictionary<string, double> DistanceMap { get; set; } = new Dictionary<string, double>();

        public SensorModel(string id, Guid deviceId)
        {
            Id = id;
            DeviceId = deviceId;
        }

        public string Id { get; }
        public Guid DeviceId { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double TemperatureCalibration { get; set; }
        public double HumidityCalibration { get; set; }
        public uint LogInterval { get; set; }
        public DateTimeOffset? LogIntervalTimestamp { get; set; }

        public SensorDataModel Values { get; private set; }

        /// <summary>
        /// Derived from Name and Id, so excluded from Newtonsoft serialization.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Falls back to the bare Id when Name is null or empty; otherwise, for example,
                // "Kitchen (S1)".
                var displayName = Id;

                if (!string.IsNullOrEmpty(Name))
                {
                    displayName = $"{Name} ({Id})";
                }

                return displayName;
            }
        }

        public void Update(SensorDataModel sensorDataModel)
        {
            // LogIntervalTimestamp marks when the current interval was first reported; it is reset
            // only on the first reading or when the interval changes, not on every reading.
            if (!LogIntervalTimestamp.HasValue || LogInterval != sensorDataModel.LogInterval)
            {
                LogInterval = sensorDataModel.LogInterval;
                LogIntervalTimestamp = sensorDataModel.Timestamp;
            }

            // An existing device id is kept; an empty one takes the reading's.
            if (Guid.Empty.Equals(DeviceId))
            {
                DeviceId = sensorDataModel.DeviceId;
            }

            // The latest reading replaces the previous one.
            Values = sensorDataModel;
        }

        public void AddDistance(string otherSensorId, double distance)
        {
            DistanceMap[otherSensorId] = distance;
        }

        public double? GetDistance(string otherSensorId)
        {
            double? distance = default;

            if (DistanceMap.ContainsKey(otherSensorId))
            {
                distance = DistanceMap[otherSensorId];
            }

            // An unknown sensor pair defaults to distance 1, so the result is never null.
            if (!distance.HasValue)
            {
                distance = 1d;
            }

            return distance;
        }
    }

    public class SensorModelComparer : IEqualityComparer<SensorModel>
    {
        /// <summary>
        /// Equal only when both have the same runtime type and Id; name, calibration and readings
        /// are ignored.
        /// </summary>
        public bool Equals(SensorModel x, SensorModel y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (ReferenceEquals(x, null))
                return false;
            if (ReferenceEquals(y, null))
                return false;
            if (x.GetType() != y.GetType())
                return false;
            return x.Id == y.Id;
        }

        public int GetHashCode(SensorModel obj)
        {
            // Hashes only Id, matching Equals; a null Id hashes to 0.
            return obj.Id != null ? obj.Id.GetHashCode() : 0;
        }
    }
}
