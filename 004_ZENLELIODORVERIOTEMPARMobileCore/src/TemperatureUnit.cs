/*
 * Temperature units; EnumMember fixes serialized names, and Celsius, zero, is the default.
 */
using System.Runtime.Serialization;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public enum TemperatureUnit
    {
        [EnumMember(Value = "Celsius")]
        Celsius = 0,

        [EnumMember(Value = "Fahrenheit")]
        Fahrenheit = 1
    }
}
