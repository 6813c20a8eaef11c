/*
 * Extends the placement step with default layouts and per-sensor positions. A fixed table maps
 * sensor counts from one to nine to arrays of position numbers, and the count of the room's sensor
 * list picks the row. Positions of single sensors are read from and written to the loaded room
 * model. Before the room is loaded the sensor list is empty, so no default is found and both
 * position methods fall back.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using System.Collections.Generic;

    using Models;

    using Service.RoomService;

    public class SetupSensorPlacementV2ViewModel : SetupSensorPlacementViewModel
    {
        #region Private Fields

        /// <summary>
        /// Keys are sensor counts and values hold one default position per sensor; for example,
        /// three sensors give {4, 6, 5}.
        /// </summary>
        private readonly Dictionary<int, int[]> _defaultSensorPositions = new Dictionary<int, int[]>();

        #endregion

        #region Properties

        /// <summary>
        /// Falls back to a new empty list, so Count is 0 before the room loads.
        /// </summary>
        public List<SensorModel> Sensors => this.RoomModel?.Sensors ?? new List<SensorModel>();

        #endregion

        #region Constructors

        public SetupSensorPlacementV2ViewModel(IRoomService roomService) : base(roomService)
        {
            this._defaultSensorPositions[1] = new[] {4};
            this._defaultSensorPositions[2] = new[] {4, 6};
            this._defaultSensorPositions[3] = new[] {4, 6, 5};

            this._defaultSensorPositions[4] = new[] {1, 3, 7, 9};
            this._defaultSensorPositions[5] = new[] {1, 3, 5, 7, 9};
            this._defaultSensorPositions[6] = new[] {1, 2, 3, 5, 7, 9};
            this._defaultSensorPositions[7] = new[] {1, 2, 3, 5, 7, 8, 9};

            this._defaultSensorPositions[8] = new[] {1, 2, 3, 4, 6, 7, 8, 9};
            this._defaultSensorPositions[9] = new[] {1, 2, 3, 4, 5, 6, 7, 8, 9};
        }

        #endregion

        #region Public Methods

        public int[]? GetDefaultSensorPositions()
        {
            return this.GetDefaultSensorPositions(this.Sensors.Count);
        }

        /// <summary>
        /// Counts outside the table, such as 0 or 10, give null.
        /// </summary>
        private int[]? GetDefaultSensorPositions(int sensorCount)
        {
            int[]? positions = null;
            if (this._defaultSensorPositions.ContainsKey(sensorCount))
            {
                positions = this._defaultSensorPositions[sensorCount];
            }

            return positions;
        }

        /// <summary>
        /// Null when no room is loaded; otherwise whatever the room model returns for the id.
        /// </summary>
        public int? GetSensorPosition(string sensorId)
        {
            return this.RoomModel?.GetSensorPosition(sensorId);
        }

        /// <summary>
        /// Returns -1 without a room; otherwise the value returned by the room model's
        /// SetSensorPosition.
        /// </summary>
        public int SetSensorPosition(string sensorId, int position)
        {
            int originalPosition = -1;
            if (this.RoomModel != null)
            {
                originalPosition = this.RoomModel.SetSensorPosition(sensorId, position);
            }

            return originalPosition;
        }

        #endregion
    }
}
