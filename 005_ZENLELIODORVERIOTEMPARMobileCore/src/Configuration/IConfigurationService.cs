/*
 * Declares read-only application settings, exposed only as getters. Values cover contact strings,
 * identity sign-in values and adjustable limits for rooms and sensors. Each limit has a default
 * plus range start and end bounds. Sensor settings also carry an Inc value.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public interface IConfigurationService
    {
        /// <summary>
        /// Contact strings for the shop address and the e-mail contact.
        /// </summary>
        string ZenlelioShopUrl { get; }
        string ZenlelioEmailContact { get; }

        /// <summary>
        /// Identity settings, with separate policy values for sign-in and sign-up.
        /// </summary>
        string ZenlelioIdAdInstance { get; }
        string ZenlelioIdClientId { get; }
        string ZenlelioIdApplicationSecret { get; }
        string ZenlelioIdSignInPolicy { get; }
        string ZenlelioIdSignUpPolicy { get; }

        /// <summary>
        /// Room limits come in triples of default, range start and range end, with temperature and
        /// humidity limits as whole numbers.
        /// </summary>
        int RoomTemperatureLimitMinDefault { get; }
        int RoomTemperatureLimitMinRangeStart { get; }
        int RoomTemperatureLimitMinRangeEnd { get; }
        int RoomTemperatureLimitMaxDefault { get; }
        int RoomTemperatureLimitMaxRangeStart { get; }
        int RoomTemperatureLimitMaxRangeEnd { get; }
        int RoomHumidityLimitMinDefault { get; }
        int RoomHumidityLimitMinRangeStart { get; }
        int RoomHumidityLimitMinRangeEnd { get; }
        int RoomHumidityLimitMaxDefault { get; }
        int RoomHumidityLimitMaxRangeStart { get; }
        int RoomHumidityLimitMaxRangeEnd { get; }
        /// <summary>
        /// Gradient and velocity limits follow the same triple pattern but as doubles, so
        /// fractional values fit.
        /// </summary>
        double RoomTemperatureGradientLimitDefault { get; }
        double RoomTemperatureGradientLimitRangeStart { get; }
        double RoomTemperatureGradientLimitRangeEnd { get; }
        double RoomTemperatureVelocityPerHourLimitDefault { get; }
        double RoomTemperatureVelocityPerHourLimitRangeStart { get; }
        double RoomTemperatureVelocityPerHourLimitRangeEnd { get; }
        double RoomTemperatureVelocityPerDayLimitDefault { get; }
        double RoomTemperatureVelocityPerDayLimitRangeStart { get; }
        double RoomTemperatureVelocityPerDayLimitRangeEnd { get; }

        /// <summary>
        /// Sensor settings add a fourth Inc value beside the default and the range bounds.
        /// </summary>
        double SensorDistanceDefault { get; }
        double SensorDistanceRangeStart { get; }
        double SensorDistanceRangeEnd { get; }
        double SensorDistanceRangeInc { get; }

        /// <summary>
        /// Temperature and humidity calibration follow the same four-value pattern as sensor
        /// distance.
        /// </summary>
        double SensorTemperatureCalibrationDefault { get; }
        double SensorTemperatureCalibrationRangeStart { get; }
        double SensorTemperatureCalibrationRangeEnd { get; }
        double SensorTemperatureCalibrationRangeInc { get; }
        double SensorHumidityCalibrationDefault { get; }
        double SensorHumidityCalibrationRangeStart { get; }
        double SensorHumidityCalibrationRangeEnd { get; }
        double SensorHumidityCalibrationRangeInc { get; }
    }
}
