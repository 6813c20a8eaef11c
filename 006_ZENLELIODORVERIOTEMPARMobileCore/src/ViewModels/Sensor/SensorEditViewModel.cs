/*
 * Holds an editable copy of one sensor's name, description, Id and calibrations, plus the distance
 * from it to one chosen sensor of the same room. The constructor copies the model's values into
 * fields and reads the calibration ranges and distance picker settings from the configuration
 * service. Choosing another sensor moves the distance picker to the stored distance; choosing a
 * distance writes it into both sensors' models at once. Save copies the edited fields back into
 * the model and sends this sensor and every other sensor of the room to the sensor service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Extensions;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor
{
    public class SensorEditViewModel : ViewModel
    {
        private readonly IConfigurationService _configurationService;
        private readonly ISensorService _sensorService;
        /// <summary>
        /// The sensor being edited; field edits reach it only through Save, while distances are
        /// written into it at once by the picker handler.
        /// </summary>
        protected readonly SensorModel SensorModel;

        private DistancePickerViewModel _distancePicker;
        private SensorModel _otherSensor;
        private List<SensorModel> _otherSensors;

        private string _sensorDescription;

        // Configurable via UI
        private double? _sensorHumidityCalibration;

        private string _sensorId;
        private string _sensorName;

        private double? _sensorTemperatureCalibration;

        public SensorEditViewModel(RoomModel roomModel, SensorModel sensorModel, ISensorService sensorService,
            IConfigurationService configurationService)
        {
            SensorModel = sensorModel;
            _sensorService = sensorService;
            _configurationService = configurationService;

            // With a null sensor every edit field stays null, the four ranges stay 0 and there is
            // no list of other sensors, but the distance picker is still created.
            if (SensorModel != null)
            {
                _sensorId = SensorModel.Id;
                _sensorName = SensorModel.Name;
                _sensorDescription = SensorModel.Description;

                _sensorTemperatureCalibration = SensorModel.TemperatureCalibration;
                SensorTemperatureCalibrationRangeStart = _configurationService.SensorTemperatureCalibrationRangeStart;
                SensorTemperatureCalibrationRangeEnd = _configurationService.SensorTemperatureCalibrationRangeEnd;

                _sensorHumidityCalibration = SensorModel.HumidityCalibration;
                SensorHumidityCalibrationRangeStart = _configurationService.SensorHumidityCalibrationRangeStart;
                SensorHumidityCalibrationRangeEnd = _configurationService.SensorHumidityCalibrationRangeEnd;

                var sensors = roomModel?.Sensors;
                if (sensors != null)
                {
                    // Every sensor of the room except the edited one, matched by Id with an
                    // ordinal comparison, in the room's order.
                    _otherSensors = sensors
                        .Where(sensor => !string.Equals(sensor.Id, SensorModel.Id))
                        .ToList();
                    // The field is set directly, so the OtherSensor setter does not run and the
                    // picker is not moved to a stored distance here; the picker does not exist yet
                    // at this point.
                    _otherSensor = OtherSensors?.FirstOrDefault();
                }
            }

            _distancePicker = new DistancePickerViewModel(_configurationService.SensorDistanceDefault,
                _configurationService.SensorDistanceRangeStart, _configurationService.SensorDistanceRangeEnd,
                _configurationService.SensorDistanceRangeInc);
            // Every selection change in the picker goes to the handler below, which records the
            // distance for the chosen other sensor.
            _distancePicker.SelectedItemChanged += DistancePickerOnSelectedItemChanged;
        }

        public string SensorId
        {
            get => _sensorId;
            set
            {
                _sensorId = value;
                RaisePropertyChanged(nameof(SensorId));
                RaisePropertyChanged(nameof(SensorDisplayName));
            }
        }

        public string SensorName
        {
            get => _sensorName;
            set
            {
                _sensorName = value;
                RaisePropertyChanged(nameof(SensorName));
                RaisePropertyChanged(nameof(SensorDisplayName));
            }
        }

        public string SensorDescription
        {
            get => _sensorDescription;
            set
            {
                _sensorDescription = value;
                RaisePropertyChanged(nameof(SensorDescription));
            }
        }

        public double? SensorTemperatureCalibration
        {
            get => _sensorTemperatureCalibration;
            set
            {
                // Rounds to one decimal before comparing, so 1.26 is stored as 1.3 and a later
                // 1.31, also rounding to 1.3, raises no change.
                var calibration = value != null ? (double?) Math.Round(value.Value, 1) : null;
                if (_sensorTemperatureCalibration.IsEqual(calibration))
                {
                    return;
                }

                _sensorTemperatureCalibration = calibration;
                RaisePropertyChanged(nameof(SensorTemperatureCalibration));
                RaisePropertyChanged(nameof(SensorTemperatureCalibrationDisplay));
            }
        }

        /// <summary>
        /// F1 on a null value gives an empty text, so a missing calibration shows only a space and
        /// the unit symbol.
        /// </summary>
        public string SensorTemperatureCalibrationDisplay =>
            $"{SensorTemperatureCalibration:F1} {LocUnitCelsiusSymbol}";

        public double SensorTemperatureCalibrationRangeStart { get; }

        public double SensorTemperatureCalibrationRangeEnd { get; }

        public double? SensorHumidityCalibration
        {
            get => _sensorHumidityCalibration;
            set
            {
                var calibration = value != null ? (double?) Math.Round(value.Value, 1) : null;
                if (_sensorHumidityCalibration.IsEqual(calibration))
                {
                    return;
                }

                _sensorHumidityCalibration = calibration;
                RaisePropertyChanged(nameof(SensorHumidityCalibration));
                RaisePropertyChanged(nameof(SensorHumidityCalibrationDisplay));
            }
        }

        public string SensorHumidityCalibrationDisplay =>
            $"{SensorHumidityCalibration:F1} {LocUnitHumiditySymbol}";

        public double SensorHumidityCalibrationRangeStart { get; }

        public double SensorHumidityCalibrationRangeEnd { get; }

        /// <summary>
        /// Falls back to the bare Id when the name is null or empty; with name Kitchen and Id A1 it
        /// reads Kitchen (A1).
        /// </summary>
        public string SensorDisplayName
        {
            get
            {
                var displayName = SensorId;
                if (!string.IsNullOrEmpty(SensorName))
                {
                    displayName = $"{SensorName} ({SensorId})";
                }

                return displayName;
            }
        }

        public List<SensorModel> OtherSensors
        {
            get => _otherSensors;
            set
            {
                _otherSensors = value;
                RaisePropertyChanged(nameof(OtherSensors));
            }
        }

        public SensorModel OtherSensor
        {
            get => _otherSensor;
            // Choosing a sensor moves the picker to that pair's stored distance, matched within
            // 0.001 to absorb floating point error; with no stored distance it picks the first
            // item whose value truncates to 0, and if no item matches, the selection becomes null.
            set
            {
                _otherSensor = value;
                RaisePropertyChanged(nameof(OtherSensor));

                if (_otherSensor != null)
                {
                    var distance = SensorModel.GetDistance(_otherSensor.Id);
                    if (distance != null)
                    {
                        DistancePicker.SelectedItem = DistancePicker.Items.FirstOrDefault(x =>
                            Math.Abs(x.Value - distance.Value) < 0.001);
                    }
                    else
                    {
                        DistancePicker.SelectedItem = DistancePicker.Items.FirstOrDefault(x => (int) x.Value == 0);
                    }
                }
            }
        }

        public DistancePickerViewModel DistancePicker
        {
            get => _distancePicker;
            set
            {
                _distancePicker = value;
                RaisePropertyChanged(nameof(DistancePicker));
            }
        }

        /// <summary>
        /// Only name, description and the two calibrations are copied here; SensorId is not written
        /// back, and distances already sit in the models through the picker handler.
        /// </summary>
        public void Save()
        {
            if (SensorModel != null)
            {
                // Save sensor data to its own sensor module
                SensorModel.Name = SensorName;
                SensorModel.Description = SensorDescription;
                // An empty calibration is saved as the configured default rather than as null.
                SensorModel.TemperatureCalibration =
                    SensorTemperatureCalibration ?? _configurationService.SensorTemperatureCalibrationDefault;
                SensorModel.HumidityCalibration =
                    SensorHumidityCalibration ?? _configurationService.SensorHumidityCalibrationDefault;
                _sensorService.Update(SensorModel);

                // Save sensor data to other sensor module
                foreach (var sensor in OtherSensors ?? new List<SensorModel>())
                {
                    _sensorService.Update(sensor);
                }
            }
        }

        /// <summary>
        /// Keeps distances symmetric: picking 2.5 while sensor B is chosen stores 2.5 under B's Id
        /// in this sensor and under this sensor's Id in B. A null selection or no chosen sensor
        /// records nothing.
        /// </summary>
        private void DistancePickerOnSelectedItemChanged(object sender, EventArgs e)
        {
            if (sender is DistancePickerViewModel distancePicker)
            {
                var distanceValue = distancePicker.SelectedItem;
                if (distanceValue != null && _otherSensor != null)
                {
                    SensorModel.AddDistance(_otherSensor.Id, distanceValue.Value);
                    _otherSensor.AddDistance(SensorModel.Id, distanceValue.Value);
                }
            }
        }

        #region Localization

        /// <summary>
        /// Resource strings for the view's labels and unit symbols, also used by the display
        /// properties and by the summary.
        /// </summary>
        public string LocTitleLabel => Strings.sensor_config_title_label;

        public string LocDescriptionLabel => Strings.sensor_config_description_label;

        public string LocIdLabel => Strings.sensor_config_id_label;

        public string LocTemperatureCalibrationLabel => Strings.sensor_config_temperature_calibration_label;

        public string LocHumidityCalibrationLabel => Strings.sensor_config_humiditiy_calibration_label;

        public string LocDistanceLabel => Strings.sensor_config_distance_label;

        public string LocUnitCelsiusSymbol => Strings.unit_celsius_symbol;

        public string LocUnitFahrenheitSymbol => Strings.unit_fahrenheit_symbol;

        public string LocUnitHumiditySymbol => Strings.unit_humidity_symbol;

        public string LocUnitDistanceSymbol => Strings.unit_meter_symbol;

        #endregion
    }
}
