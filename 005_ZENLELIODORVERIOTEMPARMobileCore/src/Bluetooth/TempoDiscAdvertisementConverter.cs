/*
 * Turns a parsed TempoDiscAdvertisement into a SensorDataModel. It divides the raw temperature and
 * humidity by 10 and converts the temperature from Fahrenheit to Celsius when Mode exceeds 100; a
 * null advertisement gives a null model.
 */
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    public static class TempoDiscAdvertisementConverter
    {
        public static SensorDataModel ToModel(TempoDiscAdvertisement tempoDiscAdvertisement)
        {
            SensorDataModel sensorData = null;

            if (tempoDiscAdvertisement != null)
            {
                // Raw values are in tenths: a CurrentTemperature of -200 becomes -20.0 and a
                // CurrentHumidity of 455 becomes 45.5.
                double temperature = unchecked((int)tempoDiscAdvertisement.CurrentTemperature) / 10.0;
                double humidity = unchecked((int)tempoDiscAdvertisement.CurrentHumidity) / 10.0;

                // Mode: TEMP UNITS = Celsius (set sensor to "TEMP/HUMIDITY")

                if (100 < tempoDiscAdvertisement.Mode)
                {
                    // in fahrenheit - convert
                    temperature = TemperatureUtils.FahrenheitToCelsius(temperature); 
                }

                // Battery level and the interval fields are passed through unscaled.
                sensorData = new SensorDataModel(
                    tempoDiscAdvertisement.SensorId,
                    tempoDiscAdvertisement.DeviceId,
                    tempoDiscAdvertisement.RSSI,
                    temperature,
                    humidity,
                    tempoDiscAdvertisement.BatteryLevel, 
                    tempoDiscAdvertisement.TimeIntervalForLogging,
                    tempoDiscAdvertisement.CurrentPositionOfTimeIntervalCounter);
            }

            // Null only when the input was null.
            return sensorData;
        }
    }
}
