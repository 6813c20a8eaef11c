using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    // One chronological item of sensor data
    internal class SensorDataLogEntity : EntityBase
    {
        // Compose the ID as: SensorId-LogNumber
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Used to replace and to read a sensor's log as a whole.
        /// </summary>
        public string SensorId { get; set; }
        /// <summary>
        /// Sort key when a log is read; unsigned, so it cannot be negative.
        /// </summary>
        public uint LogNumber { get; set; }
        public uint LogInterval { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
    }
}
