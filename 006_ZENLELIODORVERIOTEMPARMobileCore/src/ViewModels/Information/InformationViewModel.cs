/*
 * Backs the app information page. Read-only properties give the view its localised texts from the
 * Strings resources, and two commands act on taps. CmdMore opens the shop address from the
 * configuration service with the phone. CmdClose pops the modal page through the inherited
 * Navigation.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information
{
    /// <summary>
    /// Modal page about the app; More opens the product page, Close returns.
    /// </summary>
    public class InformationViewModel : ViewModel
    {
        /// <summary>
        /// This field is the only source of the shop address used by CmdMore.
        /// </summary>
        private readonly IConfigurationService _configurationService;

        private RelayCommand _cmdMore;
        private RelayCommand _cmdClose;

        public InformationViewModel(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public string LocTitle => Strings.info_title;

        public string LocSection1Title => Strings.info_section_1_title;

        public string LocSection1Par1 => Strings.info_section_1_par_1;

        public string LocSection1Par2 => Strings.info_section_1_par_2;

        public string LocSection2Title => Strings.info_section_2_title;

        public string LocSection2Par1 => Strings.info_section_2_par_1;

        public string LocSection2Par2 => Strings.info_section_2_par_2;

        public string LocSection2Par3 => Strings.info_section_2_par_3;

        public string LocSection2Par4 => Strings.info_section_2_par_4;

        public string LocSection3Title => Strings.info_section_3_title;

        public string LocMore => Strings.button_more;

        public string LocClose => Strings.button_close;

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards, so a
        /// binding keeps one command. The address is read from the configuration at tap time.
        /// </summary>
        public ICommand CmdMore => _cmdMore ?? (_cmdMore = new RelayCommand(() =>
            Device.OpenUri(new Uri(_configurationService.ZenlelioShopUrl))));

        /// <summary>
        /// PopModalAsync closes whichever modal page is on top.
        /// </summary>
        public ICommand CmdClose => _cmdClose ?? (_cmdClose = new RelayCommand(async () => await Navigation.PopModalAsync()));
    }
}
