/*
 * Turns the room values held by RoomEditViewModel into label and value rows for a read-only
 * summary. The rows are rebuilt only when UpdateSummary runs, so later edits don't show until it
 * is called again.
 */
using System.Collections.Generic;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common;
using SensorModel=ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models.SensorModel;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room
{
    /// <summary>
    /// Derives from RoomEditViewModel so one object serves as both the edit form and the summary.
    /// </summary>
    public class RoomSummaryViewModel : RoomEditViewModel
    {
        private List<InfoItemViewModel> _infoItems = new List<InfoItemViewModel>();

        public RoomSummaryViewModel(IRoomService roomService, IConfigurationService configurationService) : base(roomService, configurationService)
        {
        }
        
        public List<InfoItemViewModel> InfoItems
        {
            get => _infoItems;
            set
            {
                _infoItems = value;
                RaisePropertyChanged("InfoItems");
            }
        }

        public void UpdateSummary()
        {
            // Seven rows in a fixed order. The unit row shows the Fahrenheit label for any unit
            // other than Celsius, and each range row joins the min and max selections with " - ".
            List<InfoItemViewModel> items = new List<InfoItemViewModel>()
            {
                new InfoItemViewModel(LocRoomDescriptionLabel, RoomDescription),
                new InfoItemViewModel(LocRoomTemperatureUnitLabel, TemperatureUnit == TemperatureUnit.Celsius ? LocUnitCelsiusLabel : LocUnitFahrenheitLabel),
                new InfoItemViewModel(LocTemperatureLabel, $"{TemperatureLimitMinPicker.SelectedItem.ValueWithUnit} - {TemperatureLimitMaxPicker.SelectedItem.ValueWithUnit}"),
                new InfoItemViewModel(LocHumidityLabel, $"{HumidityLimitMinPicker.SelectedItem.Item2} - {HumidityLimitMaxPicker.SelectedItem.Item2}"),
                new InfoItemViewModel(LocUnitTemperatureGradientLabel, $"{TemperatureGradientLimitDisplay ?? ""}"),
                new InfoItemViewModel(LocUnitTemperatureVelocityPerHourLabel, $"{TemperatureVelocityPerHourLimitDisplay ?? ""}"),
                new InfoItemViewModel(LocUnitTemperatureVelocityPerDayLabel, $"{TemperatureVelocityPerDayLimitDisplay ?? ""}"),
            };

            // A new list is assigned instead of changing the old one, so the setter raises the
            // InfoItems change for the bound view.
            InfoItems = items;
        }
    }
}
