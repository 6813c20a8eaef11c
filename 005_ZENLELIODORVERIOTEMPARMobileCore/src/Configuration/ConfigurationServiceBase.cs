/*
 * Settings shared by every environment: the sign-in and sign-up policy names and, for room and
 * sensor limits, a default value plus the allowed range. Subclasses supply the per-environment
 * identity instance, client id, secret, shop link and contact address.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration
{
    public abstract class ConfigurationServiceBase : IConfigurationService
    {
        #region Zenlelio ID SAM B2C 

        /// <summary>
        /// The authority is built as ZenlelioIdAdInstance + "/" + this policy, so the policy name
        /// must not start with a slash.
        /// </summary>
        public string ZenlelioIdSignInPolicy => "B2C_1A_ZenlelioIdNormalSignIn";

        /// <summary>
        /// Used by AuthServiceBase to build the sign-up authority for RegisterAsync.
        /// </summary>
        public string ZenlelioIdSignUpPolicy => "B2C_1A_ZenlelioIdNormalSignUp";

        /// <summary>
        /// Base authority; AuthServiceBase appends "/" and a policy name, so a trailing slash here
        /// would double it.
        /// </summary>
        public abstract string ZenlelioIdAdInstance { get; } 

        public abstract string ZenlelioIdClientId { get; } 

        public abstract string ZenlelioIdApplicationSecret { get; } 

        #endregion

        #region Zenlelio Urls

        public abstract string ZenlelioShopUrl { get; } 

        public abstract string ZenlelioEmailContact { get; }

        #endregion

        #region Room Temperature Limits (Â°C)

        /// <summary>
        /// Limits in degrees Celsius: the minimum defaults to 18 and the maximum to 22, both inside
        /// −30 to 75.
        /// </summary>
        public int RoomTemperatureLimitMinDefault => 18;

        public int RoomTemperatureLimitMinRangeStart => -30;

        public int RoomTemperatureLimitMinRangeEnd => 75;

        public int RoomTemperatureLimitMaxDefault => 22;

        public int RoomTemperatureLimitMaxRangeStart => -30;

        public int RoomTemperatureLimitMaxRangeEnd => 75;

        #endregion

        #region Room Humadity Limits (%)

        /// <summary>
        /// Humidity limits in percent, defaulting to a 30–60 band inside 0–100.
        /// </summary>
        public int RoomHumidityLimitMinDefault => 30;

        public int RoomHumidityLimitMinRangeStart => 0;

        public int RoomHumidityLimitMinRangeEnd => 100;

        public int RoomHumidityLimitMaxDefault => 60;

        public int RoomHumidityLimitMaxRangeStart => 0;

        public int RoomHumidityLimitMaxRangeEnd => 100;

        #endregion

        #region ConfigurationServiceTemperatureAndLength

        /// <summary>
        /// The gradient limit defaults to 2 within a range of 0 to 10.
        /// </summary>
        public double RoomTemperatureGradientLimitDefault => 2;

        public double RoomTemperatureGradientLimitRangeStart => 0;

        public double RoomTemperatureGradientLimitRangeEnd => 10;

        #endregion

        #region Room Temperature Velocity (K/h)

        /// <summary>
        /// Velocity limit in kelvin per hour, defaulting to 2 within 0 to 10.
        /// </summary>
        public double RoomTemperatureVelocityPerHourLimitDefault => 2; 

        public double RoomTemperatureVelocityPerHourLimitRangeStart => 0; 

        public double RoomTemperatureVelocityPerHourLimitRangeEnd => 10; 

        #endregion

        #region Room Temperature Velocity (K/d)

        /// <summary>
        /// Same default and range as the hourly limit, but per day.
        /// </summary>
        public double RoomTemperatureVelocityPerDayLimitDefault => 2;

        public double RoomTemperatureVelocityPerDayLimitRangeStart => 0;

        public double RoomTemperatureVelocityPerDayLimitRangeEnd => 10;

        #endregion

        #region Sensor Distance (m)

        public double SensorDistanceDefault => 0;

        public double SensorDistanceRangeStart => 0;

        public double SensorDistanceRangeEnd => 10;

        /// <summary>
        /// Step size for the 0–10 m range: 10 / 0.5 = 20 steps, so 21 selectable values.
        /// </summary>
        public double SensorDistanceRangeInc => 0.5;

        #endregion

        #region Sensor Temperature (Â°C)

        public double SensorTemperatureCalibrationDefault => 0;

        public double SensorTemperatureCalibrationRangeStart => -2;

        public double SensorTemperatureCalibrationRangeEnd => 2;

        /// <summary>
        /// Calibration offset from −2 to 2 °C in steps of 0.1: 4 / 0.1 = 40 steps, so 41 values.
        /// </summary>
        public double SensorTemperatureCalibrationRangeInc => 0.1;

        #endregion

        #region Sensor Humidity (%)

        public double SensorHumidityCalibrationDefault => 0;

        public double SensorHumidityCalibrationRangeStart => -2;

        public double SensorHumidityCalibrationRangeEnd => 2;

        /// <summary>
        /// The same −2 to 2 range and 0.1 step, in percent.
        /// </summary>
        public double SensorHumidityCalibrationRangeInc => 0.1;

        #endregion

    }
}
