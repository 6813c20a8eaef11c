/*
 * Kinds of chart: room temperature, gradient and hourly or daily velocity, plus sensor temperature
 * and humidity.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts
{
    public enum ChartType
    {
        RoomTemperature,
        RoomGradient,
        RoomVelocityPerHour,
        RoomVelocityPerDay,
        SensorTemperature,
        SensorHumidity
    }
}
