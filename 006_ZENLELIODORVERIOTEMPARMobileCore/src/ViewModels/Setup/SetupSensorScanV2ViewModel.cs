/*
 * Declares a scan step variant that passes its room, sensor and Bluetooth scanner services
 * straight to SetupSensorScanViewModel and adds no behaviour of its own.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using Service.Bluetooth;
    using Service.RoomService;
    using Service.SensorService;

    public class SetupSensorScanV2ViewModel : SetupSensorScanViewModel
    {
        #region Constructors

        public SetupSensorScanV2ViewModel(
            IRoomService roomService,
            ISensorService sensorService,
            IBleScanner bleScanner) : base(roomService, sensorService, bleScanner)
        {
        }

        #endregion
    }
}
