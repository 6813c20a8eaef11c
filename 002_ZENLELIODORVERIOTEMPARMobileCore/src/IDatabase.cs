/*
 * Declares the storage operations the app uses, grouped by model: CreateOrUpdate overloads for
 * each model type, one-record reads for room, user and usage, list reads for sensors and readings,
 * and sensor deletion.
 */
using System.Collections.Generic;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db
{
    public interface IDatabase
    {
        // Room

        bool CreateOrUpdate(RoomModel room);
        RoomModel ReadRoom();

        // Sensor

        bool CreateOrUpdate(SensorModel model);
        bool Delete(SensorModel model);
        IList<SensorModel> ReadSensors();

        // Sensor Data

        bool CreateOrUpdate(SensorDataModel data);
        IList<SensorDataModel> ReadSensorData();

        // Log Data

        bool CreateOrUpdate(SensorDataLogModel model);
        bool CreateOrUpdate(IList<SensorDataLogModel> models);
        /// <summary>
        /// Log entries are read per sensor, keyed by its string id.
        /// </summary>
        List<SensorDataLogModel> ReadSensorDataLog(string sensorId);

        // User

        bool CreateOrUpdate(UserModel user);
        UserModel ReadUser();

        // Usage

        bool CreateOrUpdate(UsageModel usage);
        UsageModel ReadUsage();

    }
}
