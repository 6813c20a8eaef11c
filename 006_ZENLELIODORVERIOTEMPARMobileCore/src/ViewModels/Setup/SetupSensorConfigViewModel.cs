/*
 * Runs the sensor configuration setup step. It loads the room once from the room service, exposes
 * a fresh copy of the room's sensor list for display, navigates to the sensor configuration screen
 * when a sensor is chosen, and saves the room when the step saves. RoomModel is filled on the
 * first appearance and reused afterwards, so the selection command does nothing before the view
 * has appeared.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using GalaSoft.MvvmLight.Command;

    using Localization.Resx;

    using Models;

    using Service.RoomService;

    using UI.ViewModels.Sensor;

    public class SetupSensorConfigViewModel : SetupStepBaseViewModel
    {
        #region Protected Fields

        protected readonly IRoomService RoomService;

        #endregion

        #region Private Fields

        /// <summary>
        /// Created on the first read of CmdSensorSelected and returned from then on.
        /// </summary>
        private RelayCommand<SensorModel> _cmdSensorSelected;

        private List<SensorModel> _sensors = new List<SensorModel>();

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null until the first OnViewAppearingAsync has loaded the room.
        /// </summary>
        protected RoomModel? RoomModel;

        #endregion

        #region Properties

        public string LocButtonStart => Strings.button_start;

        public string LocButtonBack => Strings.button_back;

        public string LocTitle => Strings.setup_step04_title;

        public string LocStepCount => Strings.setup_step04_step_count;

        public string LocText1 => Strings.setup_step04_text1;

        public string LocText2 => Strings.setup_step04_text2;

        public List<SensorModel> Sensors
        {
            get => this._sensors;
            // The setter replaces the list reference and raises a change every time, even when
            // given the same list.
            set
            {
                this._sensors = value;
                this.RaisePropertyChanged(nameof(this.Sensors));
            }
        }

        #endregion

        #region Constructors

        public SetupSensorConfigViewModel(IRoomService roomService)
        {
            this.RoomService = roomService;
        }

        #endregion

        #region Delegate Commands

        public ICommand CmdSensorSelected
        {
            get
            {
                if (this._cmdSensorSelected != null)
                {
                    return this._cmdSensorSelected;
                }

                this._cmdSensorSelected = new RelayCommand<SensorModel>(
                    async sensorModel =>
                        {
                            // A selection made before the room is loaded, or with no sensor
                            // passed, is ignored.
                            if (this.RoomModel == null || sensorModel == null)
                            {
                                return;
                            }

                            // The loaded room and the chosen sensor are packed, with the flag
                            // argument true, into the arguments for the configuration screen.
                            SensorConfigurationViewModel.Args args =
                                SensorConfigurationViewModel.Args.CreateInstance(
                                    this.RoomModel,
                                    sensorModel,
                                    true);
                            await this.Navigation.NavigateToAsync<SensorConfigurationViewModel>(args);
                        });

                return this._cmdSensorSelected;
            }
        }

        #endregion

        #region Public Methods

        public override async Task OnViewAppearingAsync()
        {
            await base.OnViewAppearingAsync();
            // The room is fetched only on the first appearance. Later appearances, for example
            // after returning from the configuration screen, keep the loaded instance.
            if (this.RoomModel == null)
            {
                this.RoomModel = await this.RoomService.GetRoomAsync();
            }

            // A new list, so the list view shows the sensors again with the names edited meanwhile.
            this.Sensors = new List<SensorModel>(this.RoomModel.Sensors);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Without a loaded room nothing is saved and false is returned.
        /// </summary>
        protected override async Task<bool> SaveAsync()
        {
            bool success = false;
            if (this.RoomModel != null)
            {
                success = await this.RoomService.SaveRoomAsync(this.RoomModel);
            }

            return success;
        }

        #endregion
    }
}
