namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common
{
    /// <summary>
    /// Converts temperatures between degrees Celsius and degrees Fahrenheit.
    /// </summary>
    public static class TemperatureUtils
    {
        public static double FahrenheitToCelsius(double fahrenheit)
        {
            return (fahrenheit - 32.0) * 5.0 / 9.0;
        }

        public static double CelsiusToFahrenheit(double celsius)
        {
            return celsius * 9.0 / 5.0 + 32.0;
        }
    }
}
