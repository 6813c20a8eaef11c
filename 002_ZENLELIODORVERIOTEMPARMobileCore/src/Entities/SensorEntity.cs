using System;
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    internal class SensorEntity : EntityBase
    {
        // Identifies the sensor in the total list of sensors of the given room
        // Almost alyways looks like: S#
        [PrimaryKey]
        public string Id { get; set; }

        // Corresponds with the device id of the underlying sensor hardware
        // So it helps to identify the sensor less hardware device for a certain room
        public string DeviceId { get; set; }
        /// <summary>
        /// Log and data rows refer to a sensor through its Id, so changing the Id orphans them.
        /// </summary>
        public string Name { get; set; }        // A display name
        public string Description { get; set; }
        public double TemperatureCalibration { get; set; }
        public double HumidityCalibration { get; set; }
        public string DistanceMap { get; set; }
        public uint LogInterval { get; set; }
        public DateTimeOffset? LogIntervalTimestamp { get; set; }
    }
}
