/*
 * Holds the editable settings of one room: a description, a display temperature unit, min and max
 * temperature and humidity limits in four picker view models, and three optional rate limits kept
 * as rounded doubles. The constructor reads every default and range from IConfigurationService and
 * fills the fields. It then wires the pickers in pairs so each minimum stays below its maximum: a
 * change on one picker moves the opposite bound of its partner. Setters raise change notifications
 * for the value and, for rate limits, for its display string. CreateRoomModel turns the current
 * state into a new RoomModel, and RoomSummaryViewModel derives from this class to show the same
 * state as text rows.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Extensions;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ViewModelBase=ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.ViewModel;
using SensorModel=ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models.SensorModel;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room
{
    public class RoomEditViewModel : ViewModelBase
    {
        private readonly IConfigurationService _configurationService;
        private readonly IRoomService          _roomService;

        private string                         _roomDescription;
        /// <summary>
        /// Null means no limit is set; otherwise the setter rounds it to one decimal.
        /// </summary>
        private double?                        _temperatureGradientLimit;
        private TemperatureUnit                _temperatureUnit;
        private double?                        _temperatureVelocityPerDayLimit;
        private double?                        _temperatureVelocityPerHourLimit;

        public RoomEditViewModel(IRoomService roomService, IConfigurationService configurationService)
        {
            _roomService          = roomService;
            _configurationService = configurationService;

            // The range and default properties must be filled before the limit setters below run,
            // because those setters pass the range bounds to ToLimits. A get-only double read
            // before its assignment is still 0.
            TemperatureGradientLimitDefault            = _configurationService.RoomTemperatureGradientLimitDefault;
            TemperatureGradientLimitRangeStart         = _configurationService.RoomTemperatureGradientLimitRangeStart;
            TemperatureGradientLimitRangeEnd           = _configurationService.RoomTemperatureGradientLimitRangeEnd;
            TemperatureVelocityPerHourLimitDefault     = _configurationService.RoomTemperatureVelocityPerHourLimitDefault;
            TemperatureVelocityPerHourLimitRangeStart  = _configurationService.RoomTemperatureVelocityPerHourLimitRangeStart;
            TemperatureVelocityPerHourLimitRangeEnd    = _configurationService.RoomTemperatureVelocityPerHourLimitRangeEnd;
            TemperatureVelocityPerDayLimitDefault      = _configurationService.RoomTemperatureVelocityPerDayLimitDefault;
            TemperatureVelocityPerDayLimitRangeStart   = _configurationService.RoomTemperatureVelocityPerDayLimitRangeStart;
            TemperatureVelocityPerDayLimitRangeEnd     = _configurationService.RoomTemperatureVelocityPerDayLimitRangeEnd;

            // The pickers are still null here, so the setter's null checks skip DisplayUnit and
            // this line only stores the unit.
            TemperatureUnit            = TemperatureUnit.Celsius;
            TemperatureGradientLimit   = TemperatureGradientLimitDefault;
            TemperatureVelocityPerHourLimit = TemperatureVelocityPerHourLimitDefault;
            TemperatureVelocityPerDayLimit  = TemperatureVelocityPerDayLimitDefault;
            // Each temperature picker takes a default and an allowed range from configuration; its
            // SelectedItem.ValueC is what gets saved.
            TemperatureLimitMinPicker  = new TemperaturePickerViewModel(_configurationService.RoomTemperatureLimitMinDefault,
                                                                        _configurationService.RoomTemperatureLimitMinRangeStart,
                                                                        _configurationService.RoomTemperatureLimitMinRangeEnd);
            // Min and max pickers are coupled through these handlers; each change narrows the
            // partner picker's range.
            TemperatureLimitMinPicker.SelectedItemChanged += TemperatureLimitMinPickerOnSelectedItemChanged;

            TemperatureLimitMaxPicker = new TemperaturePickerViewModel(_configurationService.RoomTemperatureLimitMaxDefault,
                                                                       _configurationService.RoomTemperatureLimitMaxRangeStart,
                                                                       _configurationService.RoomTemperatureLimitMaxRangeEnd);
            TemperatureLimitMaxPicker.SelectedItemChanged += TemperatureLimitMaxPickerOnSelectedItemChanged;
                        
            // The configured default is passed as both the first and the second argument, and the
            // humidity symbol is the unit text.
            HumidityLimitMinPicker = new NumberPickerIntViewModel(_configurationService.RoomHumidityLimitMinDefault,
                                                                  _configurationService.RoomHumidityLimitMinDefault,
                                                                  _configurationService.RoomHumidityLimitMinRangeStart,
                                                                  _configurationService.RoomHumidityLimitMinRangeEnd,
                                                                  LocUnitHumiditySymbol);
            HumidityLimitMinPicker.ValueChanged   += HumidityLimitMinPickerOnValueChanged;            
            
            HumidityLimitMaxPicker = new NumberPickerIntViewModel(_configurationService.RoomHumidityLimitMaxDefault,
                                                                  _configurationService.RoomHumidityLimitMaxDefault,
                                                                  _configurationService.RoomHumidityLimitMaxRangeStart,
                                                                  _configurationService.RoomHumidityLimitMaxRangeEnd,
                                                                  LocUnitHumiditySymbol);
            HumidityLimitMaxPicker.ValueChanged   += HumidityLimitMaxPickerOnValueChanged;            
            
            // Runs last because it reads the selections of all four pickers. It applies the same
            // min/max coupling the handlers keep afterwards, before any value has changed.
            UpdatePickerRange(_configurationService);
        }

        public string LocRoomDescriptionLabel                      => Strings.setup_step02_room_description_label;
        public string LocRoomDescriptionHint                       => Strings.setup_step02_room_description_hint;
        public string LocRoomTemperatureUnitLabel                  => Strings.setup_step02_temperature_unit_label;
        public string LocTemperatureLabel                          => Strings.setup_step02_temperature_label;
        public string LocHumidityLabel                             => Strings.setup_step02_humidity_label;
        public string LocMinTemperatureLabel                       => Strings.setup_step02_min_temp_label;
        public string LocMaxTemperatureLabel                       => Strings.setup_step02_max_temp_label;
        public string LocMinHumidityLabel                          => Strings.setup_step02_min_humidity_label;
        public string LocMaxHumidityLabel                          => Strings.setup_step02_max_humidity_label;
        public string LocUnitHumiditySymbol => Strings.unit_humidity_symbol;
        public string LocUnitTemperatureGradientLabel              => Strings.unit_temperature_gradient_label;
        public string LocUnitTemperatureGradientSymbol             => Strings.unit_temperature_gradient_symbol;
        public string LocUnitTemperatureVelocityPerHourLabel       => Strings.unit_temperature_velocity_per_hour_label;
        public string LocUnitTemperatureVelocityPerHourSymbol      => Strings.unit_temperature_velocity_per_hour_symbol;
        public string LocUnitTemperatureVelocityPerDayLabel        => Strings.unit_temperature_velocity_per_day_label;
        public string LocUnitTemperatureVelocityPerDaySymbol       => Strings.unit_temperature_velocity_per_day_symbol;
        
        public string LocUnitCelsiusLabel    => Strings.unit_celsius_label;
        public string LocUnitCelsiusSymbol   => Strings.unit_celsius_symbol;
        public string LocUnitFahrenheitLabel => Strings.unit_fahrenheit_label;
        public string LocUnitFahrenheitSymbol=> Strings.unit_fahrenheit_symbol;
        
        public string               RoomDescription
        {
            get => _roomDescription;
            set
            {
                _roomDescription = value;
                RaisePropertyChanged("RoomDescription");
            }
        }
        /// <summary>
        /// Returns a new two-item list on every read, in the order the unit choices are offered.
        /// </summary>
        public List<TemperatureUnit> TemperatureUnits => new List<TemperatureUnit>() { TemperatureUnit.Celsius, TemperatureUnit.Fahrenheit };
        public TemperatureUnit       TemperatureUnit
        {
            get => _temperatureUnit;
            set
            {
                // Only a real change notifies and updates the pickers. Stored limits aren't
                // converted; only the pickers' DisplayUnit changes.
                if (_temperatureUnit != value)
                {
                    _temperatureUnit = value;
                    RaisePropertyChanged("TemperatureUnit");

                    // Null while the constructor is still running, as with the Celsius assignment
                    // there.
                    if (TemperatureLimitMinPicker != null)
                    {
                        TemperatureLimitMinPicker.DisplayUnit = _temperatureUnit;
                    }

                    if (TemperatureLimitMaxPicker != null)
                    {
                        TemperatureLimitMaxPicker.DisplayUnit = _temperatureUnit;
                    }
                }
            }
        }

        public TemperaturePickerViewModel TemperatureLimitMinPicker { get; set; }
        public TemperaturePickerViewModel TemperatureLimitMaxPicker { get; set; }
        public NumberPickerIntViewModel   HumidityLimitMinPicker    { get; set; }
        public NumberPickerIntViewModel   HumidityLimitMaxPicker    { get; set; }

        public double? TemperatureGradientLimit
        {
            get => _temperatureGradientLimit;
            set
            {
                // The value is rounded first, then compared with IsEqual against the stored value,
                // then passed through ToLimits with the configured range before storing. For
                // example 2.34 becomes 2.3 and 2.36 becomes 2.4; null skips rounding and is
                // compared as it is.
                double? temperatureGradientLimit = value;
                if (temperatureGradientLimit.HasValue)
                {
                    temperatureGradientLimit = Math.Round(temperatureGradientLimit.Value, 1);
                }
                if (!_temperatureGradientLimit.IsEqual(temperatureGradientLimit))
                {
                    // The check above compares the rounded value before ToLimits, so the stored
                    // value can differ from the one compared.
                    _temperatureGradientLimit = temperatureGradientLimit.ToLimits(TemperatureGradientLimitRangeStart, TemperatureGradientLimitRangeEnd);
                    RaisePropertyChanged("TemperatureGradientLimit");
                    // The display string depends on this value, so its binding is refreshed too.
                    RaisePropertyChanged("TemperatureGradientLimitDisplay");
                }
            }
        }
        /// <summary>
        /// F1 shows one decimal in the current culture, so 2.3 shows as 2.3 followed by a space and
        /// the symbol. When the limit is null the number part is empty and only the space and the
        /// symbol remain.
        /// </summary>
        public string TemperatureGradientLimitDisplay => $"{TemperatureGradientLimit:F1} {LocUnitTemperatureGradientSymbol}";
        public double TemperatureGradientLimitDefault { get; }
        public double TemperatureGradientLimitRangeStart { get; }
        public double TemperatureGradientLimitRangeEnd { get; }
        
        public double? TemperatureVelocityPerHourLimit
        {
            get => _temperatureVelocityPerHourLimit;
            set
            {
                // Same steps as TemperatureGradientLimit: round to one decimal, compare, pass
                // through ToLimits with the per-hour range, then notify both the value and its
                // display string.
                double? temperatureVelocityPerHourLimit = value;
                if (temperatureVelocityPerHourLimit.HasValue)
                {
                    temperatureVelocityPerHourLimit = Math.Round(temperatureVelocityPerHourLimit.Value, 1);
                }
                if (!_temperatureVelocityPerHourLimit.IsEqual(temperatureVelocityPerHourLimit))
                {
                    _temperatureVelocityPerHourLimit = temperatureVelocityPerHourLimit
                       .ToLimits(TemperatureVelocityPerHourLimitRangeStart, TemperatureVelocityPerHourLimitRangeEnd);
                    RaisePropertyChanged("TemperatureVelocityPerHourLimit");
                    RaisePropertyChanged("TemperatureVelocityPerHourLimitDisplay");
                }
            }
        }
        
        public string TemperatureVelocityPerHourLimitDisplay => $"{TemperatureVelocityPerHourLimit:F1} {LocUnitTemperatureVelocityPerHourSymbol}";
        public double TemperatureVelocityPerHourLimitDefault { get; }
        public double TemperatureVelocityPerHourLimitRangeStart { get; }
        public double TemperatureVelocityPerHourLimitRangeEnd { get; }
        
        
        public double? TemperatureVelocityPerDayLimit
        {
            get => _temperatureVelocityPerDayLimit;
            set
            {
                // Same steps again, with the per-day range.
                double? temperatureVelocityPerDayLimit = value;
                if (temperatureVelocityPerDayLimit.HasValue)
                {
                    temperatureVelocityPerDayLimit = Math.Round(temperatureVelocityPerDayLimit.Value, 1);
                }
                if (!_temperatureVelocityPerDayLimit.IsEqual(temperatureVelocityPerDayLimit))
                {
                    _temperatureVelocityPerDayLimit = temperatureVelocityPerDayLimit
                       .ToLimits(TemperatureVelocityPerDayLimitRangeStart, TemperatureVelocityPerDayLimitRangeEnd);
                    RaisePropertyChanged("TemperatureVelocityPerDayLimit");
                    RaisePropertyChanged("TemperatureVelocityPerDayLimitDisplay");
                }
            }
        }
        
        /// <summary>
        /// Same format as the gradient display: one decimal, a space, then the per-day symbol.
        /// </summary>
        public string TemperatureVelocityPerDayLimitDisplay => $"{TemperatureVelocityPerDayLimit:F1} {LocUnitTemperatureVelocityPerDaySymbol}";
        public double TemperatureVelocityPerDayLimitDefault { get; }
        public double TemperatureVelocityPerDayLimitRangeStart { get; }
        public double TemperatureVelocityPerDayLimitRangeEnd { get; }
        
        /// <summary>
        /// A new minimum moves the maximum picker's lower bound to one above it, so min 40 gives a
        /// max range starting at 41. The upper bound stays at the configured end.
        /// </summary>
        private void HumidityLimitMinPickerOnValueChanged(object sender, EventArgs e)
        {
            HumidityLimitMaxPicker.UpdateRange(HumidityLimitMinPicker.Value + 1, _configurationService.RoomHumidityLimitMaxRangeEnd);
        }

        /// <summary>
        /// Mirror of the handler above: the minimum's upper bound becomes one below the chosen
        /// maximum, so max 70 allows a min up to 69, starting from the configured start.
        /// </summary>
        private void HumidityLimitMaxPickerOnValueChanged(object sender, EventArgs e)
        {
            HumidityLimitMinPicker.UpdateRange(_configurationService.RoomHumidityLimitMinRangeStart, HumidityLimitMaxPicker.Value - 1);
        }
        
        /// <summary>
        /// Same coupling for temperature, done on ValueC, so the gap of 1 is one ValueC unit
        /// whatever the display unit is. For example, min ValueC 18 gives a max range starting at
        /// 19.
        /// </summary>
        private void TemperatureLimitMinPickerOnSelectedItemChanged(object sender, EventArgs e)
        {
            TemperatureLimitMaxPicker.UpdateRange(TemperatureLimitMinPicker.SelectedItem.ValueC + 1, _configurationService.RoomTemperatureLimitMaxRangeEnd);
        }

        /// <summary>
        /// The min picker's upper bound follows the max selection minus one; its lower bound stays
        /// at the configured start.
        /// </summary>
        private void TemperatureLimitMaxPickerOnSelectedItemChanged(object sender, EventArgs e)
        {
            TemperatureLimitMinPicker.UpdateRange(_configurationService.RoomTemperatureLimitMinRangeStart, TemperatureLimitMaxPicker.SelectedItem.ValueC - 1);
        }

        /// <summary>
        /// Gives both pairs their coupled ranges at start-up, when no change handler has run yet.
        /// </summary>
        private void UpdatePickerRange(IConfigurationService config)
        {
            TemperatureLimitMinPicker.UpdateRange(config.RoomTemperatureLimitMinRangeStart, TemperatureLimitMaxPicker.SelectedItem.ValueC - 1);
            // Reads the min picker's selection as it stands after the line above updated its
            // range.
            TemperatureLimitMaxPicker.UpdateRange(TemperatureLimitMinPicker.SelectedItem.ValueC + 1, config.RoomTemperatureLimitMaxRangeEnd);
            HumidityLimitMinPicker.UpdateRange(config.RoomHumidityLimitMinRangeStart, HumidityLimitMaxPicker.Value - 1);
            HumidityLimitMaxPicker.UpdateRange(HumidityLimitMinPicker.Value + 1, config.RoomHumidityLimitMaxRangeEnd);
        }

        /// <summary>
        /// Builds a new RoomModel from the current state. Temperature limits come from the pickers'
        /// ValueC, and a null rate limit is replaced by its configured default, so each rate limit
        /// in the model gets a number.
        /// </summary>
        public RoomModel CreateRoomModel()
        {
            RoomModel roomModel = new RoomModel()
            {
                Description                 = RoomDescription,
                TemperatureUnit             = TemperatureUnit,
                TemperatureLimitMin         = TemperatureLimitMinPicker.SelectedItem.ValueC,
                TemperatureLimitMax         = TemperatureLimitMaxPicker.SelectedItem.ValueC,
                HumidityLimitMin            = HumidityLimitMinPicker.Value,
                HumidityLimitMax            = HumidityLimitMaxPicker.Value,
                TemperatureGradientLimit    = TemperatureGradientLimit ?? TemperatureGradientLimitDefault,
                TemperatureVelocityPerHourLimit  = TemperatureVelocityPerHourLimit ?? TemperatureVelocityPerHourLimitDefault,
                TemperatureVelocityPerDayLimit   = TemperatureVelocityPerDayLimit ?? TemperatureVelocityPerDayLimitDefault,
            };

            return roomModel;
        }
    }
}
