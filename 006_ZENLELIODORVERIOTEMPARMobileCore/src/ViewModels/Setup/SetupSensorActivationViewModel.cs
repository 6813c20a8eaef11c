/*
 * Supplies a setup step's view with localized button, title, step-count and two text strings, each
 * read from the string resources on every access, and adds no logic to the base step view model.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using Localization.Resx;

    public class SetupSensorActivationViewModel : SetupStepBaseViewModel
    {
        #region Properties

        public string LocButtonNext => Strings.button_next;

        public string LocButtonBack => Strings.button_back;

        public string LocTitle => Strings.setup_step03_title;

        public string LocStepCount => Strings.setup_step03_step_count;

        public string LocText1 => Strings.setup_step03_text1;

        public string LocText2 => Strings.setup_step03_text2;

        #endregion
    }
}
