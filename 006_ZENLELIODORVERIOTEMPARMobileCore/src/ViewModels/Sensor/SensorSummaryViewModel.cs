/*
 * Turns the edited sensor into a read-only list of label and value pairs for the summary view. The
 * list starts with the display name and Id, then adds one distance line per other sensor in the
 * room, read from the sensor model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor
{
    public class SensorSummaryViewModel : SensorEditViewModel
    {
        /// <summary>
        /// Starts empty so bindings never see null before the first UpdateSummary.
        /// </summary>
        private List<InfoItemViewModel> _infoItems = new List<InfoItemViewModel>();

        public SensorSummaryViewModel(RoomModel roomModel, SensorModel sensorModel, ISensorService sensorService,
            IConfigurationService configurationService) : base(roomModel, sensorModel, sensorService,
            configurationService)
        {
        }

        public List<InfoItemViewModel> InfoItems
        {
            get => _infoItems;
            set
            {
                _infoItems = value;
                RaisePropertyChanged(nameof(InfoItems));
            }
        }

        public override async Task InitializeAsync(object payload)
        {
            await base.InitializeAsync(payload);
            // Builds the list right after base initialization so the summary has content before
            // any mode switch.
            UpdateSummary();
        }

        /// <summary>
        /// Replaces the whole list rather than editing it, so the one InfoItems notification
        /// refreshes the view; name and Id come from the edit fields, so unsaved edits show here.
        /// </summary>
        public void UpdateSummary()
        {
            var infoItems = new List<InfoItemViewModel>
            {
                new InfoItemViewModel(LocTitleLabel, SensorDisplayName),
                new InfoItemViewModel(LocIdLabel, SensorId)
            };
            if (OtherSensors != null && OtherSensors.Any())
            {
                foreach (var sensor in OtherSensors)
                {
                    // Read from the model, which the picker handler updates at once, so a chosen
                    // distance appears here even before Save.
                    var distance = SensorModel.GetDistance(sensor.Id);
                    string distanceUnit;
                    if (distance != null)
                    {
                        // A stored 2.5 gives 2.5, a space, the meter symbol and a trailing space;
                        // a missing distance shows the unknown text instead.
                        distanceUnit = $"{distance.Value:F1} {LocUnitDistanceSymbol} ";
                    }
                    else
                    {
                        distanceUnit = LocDistanceUnknown;
                    }

                    var distanceLabel = LocDistanceLabel + " " + LocTo + " " + sensor.DisplayName;
                    infoItems.Add(new InfoItemViewModel(distanceLabel, distanceUnit));
                }
            }

            InfoItems = infoItems;
        }

        #region Localization

        public string LocTo => Strings.sensor_config_to;

        public string LocDistanceUnknown => Strings.sensor_config_distance_unknown;

        #endregion
    }
}
