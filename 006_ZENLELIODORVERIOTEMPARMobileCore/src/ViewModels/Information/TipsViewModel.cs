/*
 * Gives the tips page its title, explanation, five topics and their items, each read from the
 * Strings resources when the view gets it, plus a close command. Topic 3 has four items, topics 1
 * and 5 have two each, and topics 2 and 4 have one each.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information
{
    /// <summary>
    /// Modal page of tips in five topics; LocTn is topic n and LocTnm its item m.
    /// </summary>
    public class TipsViewModel : ViewModel
    {
        private RelayCommand _cmdClose;

        public string LocTitle => Strings.tips_title;

        public string LocExplanation => Strings.tips_description;

        public string LocT1 => Strings.tips_topic1;

        public string LocT11 => Strings.tips_topic1_item1;

        public string LocT12 => Strings.tips_topic1_item2;

        public string LocT2 => Strings.tips_topic2;

        public string LocT21 => Strings.tips_topic2_item1;

        public string LocT3 => Strings.tips_topic3;

        public string LocT31 => Strings.tips_topic3_item1;

        public string LocT32 => Strings.tips_topic3_item2;

        public string LocT33 => Strings.tips_topic3_item3;

        public string LocT34 => Strings.tips_topic3_item4;

        public string LocT4 => Strings.tips_topic4;

        public string LocT41 => Strings.tips_topic4_item1;

        public string LocT5 => Strings.tips_topic5;

        public string LocT51 => Strings.tips_topic5_item1;

        public string LocT52 => Strings.tips_topic5_item2;

        public string LocClose => Strings.button_close;

        /// <summary>
        /// Created once on first read; closing pops the top modal page through the inherited
        /// Navigation.
        /// </summary>
        public ICommand CmdClose => _cmdClose ?? (_cmdClose = new RelayCommand(async () => await Navigation.PopModalAsync()));
    }
}
