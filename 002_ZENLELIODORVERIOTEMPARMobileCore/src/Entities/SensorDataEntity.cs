using System;
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    // The latest sensor data dump containing temperature and humidity
    internal class SensorDataEntity : EntityBase
    {
        // The composed ID consisting of:
        // {seq-no of dump}//{seconds since 1970-1-1 00:00 GMT}//{sensor device ID}
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Only the latest dump per Id is kept; upserts replace the row with the same Id.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }
        /// <summary>
        /// Matched by Delete(SensorModel) to remove the data together with its sensor.
        /// </summary>
        public string SensorId { get; set; }
        public string DeviceId { get; set; }
        public int RSSI { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
        public uint BatteryLevel { get; set; }
        public uint LogInterval { get; set; }
        public uint LogCount { get; set; }
    }
}
