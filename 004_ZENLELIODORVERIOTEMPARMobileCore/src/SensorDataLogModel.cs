/*
 * Immutable record of one stored log entry from a sensor. Id joins sensor id and log number, so
 * sensor "S1" entry 42 gives "S1:42", and two entries share an Id only when both parts match.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class SensorDataLogModel
    {
        public SensorDataLogModel(string sensorId, uint logNumber, uint logInterval, double temperature, double humidity)
        {
            SensorId = sensorId;
            LogNumber = logNumber;
            LogInterval = logInterval;
            Temperature = temperature;
            Humidity = humidity;
        }

        public string Id => $"{SensorId}:{LogNumber}";
        public string SensorId { get; }
        public uint LogNumber { get; }
        public uint LogInterval { get; }
        public double Temperature { get; }
        public double Humidity { get; }
    }
}
