/*
 * Declares async room operations: loading and saving a RoomModel, deleting one sensor by id, and
 * fetching four series of time-stamped doubles. Saving reports success as a bool, while
 * DeleteSensor returns a RoomModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService
{
    public interface IRoomService
    {
        Task<RoomModel> GetRoomAsync();
        Task<bool> SaveRoomAsync(RoomModel model);
        Task<RoomModel> DeleteSensor(string sensorId);
        Task<IList<Tuple<DateTime, double>>> GetAverageTemperatureListAsync();
        Task<IList<Tuple<DateTime, double>>> GetTemperatureGradientListAsync();
        Task<IList<Tuple<DateTime, double>>> GetTemperatureVelocityPerHourListAsync();
        Task<IList<Tuple<DateTime, double>>> GetTemperatureVelocityPerDayListAsync();
    }
}
