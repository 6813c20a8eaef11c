/*
 * Describes a room's sensor setup: display unit, temperature and humidity limits, rate-of-change
 * limits, the assigned sensors and each sensor's numbered position. Assigning Sensors rebuilds
 * SensorIds and drops positions of sensors no longer listed, so positions are best set after the
 * sensor list. SetSensorPosition keeps positions unique by moving a newcomer to the first free
 * slot from 1 to 9.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class RoomModel
    {
        private List<SensorModel> _sensors;

        public string Description { get; set; }
        public TemperatureUnit TemperatureUnit { get; set; }
        public int TemperatureLimitMin { get; set; }
        public int TemperatureLimitMax { get; set; }
        public int HumidityLimitMin { get; set; }
        public int HumidityLimitMax { get; set; }
        public double TemperatureGradientLimit { get; set; }
        public double TemperatureVelocityPerHourLimit { get; set; }
        public double TemperatureVelocityPerDayLimit { get; set; }

        public List<string> SensorIds { get; set; }
        public List<SensorModel> Sensors
        {
            get
            {
                // A null backing list yields a fresh empty list that is not stored, so items added
                // to it are lost; it also keeps IsConfigurationComplete from failing.
                return _sensors ?? new List<SensorModel>();
            }
            set
            {
                _sensors = value;
                if (value != null)
                {
                    SensorIds = value.Select(x => x.Id).ToList();
                }
                else
                {
                    SensorIds = default;
                }

                // Remove positions of obsolete sensors in Room.
                if (SensorIds != null && SensorIds.Any())
                {
                    var obsoleteSensorIds = SensorPositions.Keys.Except(SensorIds).ToList();
                    foreach (var id in obsoleteSensorIds)
                    {
                        SensorPositions.Remove(id);
                    }
                }
                else
                {
                    // A null or empty sensor list clears every stored position.
                    SensorPositions.Clear();
                }
            }
        }

        // Key = Sensor ID, Value = Sensor position in Room
        public Dictionary<string, int> SensorPositions { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Gets the position for a sensor in this room.
        /// </summary>
        public int? GetSensorPosition(string sensorId)
        {
            int? result = default;

            if (SensorPositions.ContainsKey(sensorId))
            {
                result = SensorPositions[sensorId];
            }

            return result;
        }

        /// <summary>
        /// Tries to set sensor position in room.
        /// If target position is already taken, free position will be used instead.
        /// </summary>
        /// <returns>
        /// Returns the actual set position.
        /// </returns>
        public int SetSensorPosition(string sensorId, int position)
        {
            var actualPosition = position;

            // If position is already taken, use free position.
            if (SensorPositions.Values.Any(x => x == position))
            {
                // Finds the sensor holding this position; Single throws if more than one entry
                // holds it.
                var index = SensorPositions.Single(x => x.Value == position);

                // When the sensor already holds this slot, nothing changes and the requested
                // position is returned.
                if (index.Key != sensorId)
                {
                    // A sensor that already has a position keeps it and that position is returned;
                    // otherwise the first free slot 1 to 9 is taken. Example: with {A:1, B:2},
                    // asking C for 1 gives C slot 3, while asking B for 1 returns 2.
                    if (SensorPositions.ContainsKey(sensorId))
                    {
                        actualPosition = SensorPositions[sensorId];
                    }
                    else
                    {
                        // Stays -1 and nothing is stored when slots 1 to 9 are all taken.
                        actualPosition = -1;
                        for (int i = 1; i <= 9; i++)
                        {
                            if (!SensorPositions.Values.Contains(i))
                            {
                                SensorPositions[sensorId] = i;
                                actualPosition = i;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // A free position is stored directly, replacing any earlier position of this
                // sensor.
                SensorPositions[sensorId] = position;
            }

            return actualPosition;
        }

        public bool IsConfigurationComplete()
        {
            return Sensors.Any();
        }
    }
}
