/*
 * Holds the stored room: its description, temperature unit, temperature and humidity limits,
 * gradient and velocity limits, and sensor ids and positions kept as strings. The Id is a Guid
 * primary key, but Database reads and updates the first row regardless of Id.
 */
using System;
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    // The one and only one room
    internal class RoomEntity : EntityBase
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Description { get; set; }
        public int TemperatureUnit { get; set; }
        public int TemperatureLimitMin { get; set; }
        public int TemperatureLimitMax { get; set; }
        public int HumidityLimitMin { get; set; }
        public int HumidityLimitMax { get; set; }
        public double TemperatureGradientLimit { get; set; }
        public double TemperatureVelocityPerHourLimit { get; set; }
        public double TemperatureVelocityPerDayLimit { get; set; }
        public string SensorIds { get; set; }
        public string SensorPositions { get; set; }
    }
}
