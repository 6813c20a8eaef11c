/*
 * Base placement setup step. It offers the localized texts, loads the room from the room service
 * on the first appearance and saves it through the same service when the step saves. RoomModel is
 * protected, so derived steps can read and change the loaded room, and SaveAsync returns false
 * while no room has been loaded.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using System.Threading.Tasks;

    using Localization.Resx;

    using Models;

    using Service.RoomService;

    public class SetupSensorPlacementViewModel : SetupStepBaseViewModel
    {
        #region Protected Fields

        protected readonly IRoomService RoomService;

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null until the first OnViewAppearingAsync finishes loading.
        /// </summary>
        protected RoomModel? RoomModel;

        #endregion

        #region Properties

        public string LocButtonStart => Strings.button_start;

        public string LocButtonNext => Strings.button_next;

        public string LocButtonBack => Strings.button_back;

        public string LocTitle => Strings.setup_step04_title;

        public string LocStepCount => Strings.setup_step04_step_count;

        public string LocText1 => Strings.setup_step04_text1;

        public string LocText2 => Strings.setup_step04_text2;

        #endregion

        #region Constructors

        public SetupSensorPlacementViewModel(IRoomService roomService)
        {
            this.RoomService = roomService;
        }

        #endregion

        #region Overridden Methods

        protected override async Task<bool> SaveAsync()
        {
            bool success = false;
            if (this.RoomModel != null)
            {
                success = await this.RoomService.SaveRoomAsync(this.RoomModel);
            }

            return success;
        }

        public override async Task OnViewAppearingAsync()
        {
            await base.OnViewAppearingAsync();
            // Later appearances keep the room already loaded instead of fetching it again, so
            // changes made between appearances are not replaced.
            if (this.RoomModel == null)
            {
                this.RoomModel = await this.RoomService.GetRoomAsync();
            }
        }

        #endregion
    }
}
