/*
 * Gives the sensor help page its localised title, topic and item texts, read from the Strings
 * resources on each get, and a command that pops the modal page.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information
{
    /// <summary>
    /// Modal page of help with the sensors in three topics; LocTn is topic n and LocTnm its item m.
    /// </summary>
    public class SensorHelpViewModel : ViewModel
    {
        private RelayCommand _cmdClose;

        public string LocTitle => Strings.sensor_help_title;

        public string LocT1 => Strings.sensor_help_topic1;

        public string LocT11 => Strings.sensor_help_topic1_item1;

        public string LocT12 => Strings.sensor_help_topic1_item2;

        public string LocT13 => Strings.sensor_help_topic1_item3;

        public string LocT2 => Strings.sensor_help_topic2;

        public string LocT21 => Strings.sensor_help_topic2_item1;

        public string LocT3 => Strings.sensor_help_topic3;

        public string LocT31 => Strings.sensor_help_topic3_item1;

        public string LocClose => Strings.button_close;

        /// <summary>
        /// Created on first read and reused afterwards, so the view binds to a single command
        /// instance.
        /// </summary>
        public ICommand CmdClose => _cmdClose ?? (_cmdClose = new RelayCommand(async () => await Navigation.PopModalAsync()));
    }
}
