/*
 * Stores the room, sensors, sensor readings, sensor logs, user and usage record in SQLite, and
 * maps between models and entities through the converter classes. Each method that reaches the
 * database takes a static lock, gets a wrapper from the factory, does its work and disposes the
 * wrapper, so calls run one at a time across all Database instances. Both constructors run
 * Initialize first, which builds the factory and creates the tables. Room, user and usage act as
 * single-record tables: reads take the first row, and passing null to their CreateOrUpdate clears
 * the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db
{
    public class Database : IDatabase
    {
        /// <summary>
        /// Static, so all Database instances share this lock. In-memory instances also share one
        /// connection, and the lock keeps their calls from overlapping on it.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Assigned only in Initialize; every method relies on the constructor having run it.
        /// </summary>
        private ConnectionWrapperFactory _connectionWrapperFactory;

        /// <summary>
        /// Initializes a new in memory instance
        /// </summary>
        public Database()
        {
            // An empty name makes the factory return the shared in-memory connection, so the data
            // lasts only as long as the process.
            FileName = string.Empty;
            Initialize();
        }

        /// <summary>
        /// Opens or creates the SQLite file at fileName; a null or empty name falls back to the
        /// shared in-memory connection.
        /// </summary>
        public Database(string fileName)
        {
            FileName = fileName;
            Initialize();
        }

        /// <summary>
        /// Gets the SQLite database file name
        /// </summary>
        public string FileName { get; }

        #region The one and only room


        /// <summary>
        /// A null model clears the table and returns true. Otherwise the first row, whatever its
        /// Id, is updated from the model, or a new entity is inserted when the table is empty.
        /// Returns true only when exactly one row was affected.
        /// </summary>
        public bool CreateOrUpdate(RoomModel model)
        {
            bool result;
            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    if (null == model)
                    {
                        cn.DeleteAll<RoomEntity>();
                        result = true;
                    }
                    else
                    {
                        var isInsert = true;
                        var e = cn.Table<RoomEntity>().FirstOrDefault();
                        if (null == e) e = RoomConverter.ToEntity(model);
                        else
                        {
                            isInsert = false;
                            e = RoomConverter.UpdateEntity(e, model);
                        }

                        var c = isInsert ? cn.Insert(e) : cn.Update(e);

                        // Insert and Update return affected row after operation
                        result = 1 == c;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the first room row; on an empty table the converter receives null, and whatever
        /// it returns for that is passed on.
        /// </summary>
        public RoomModel ReadRoom()
        {
            RoomModel result;

            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    var r = cn.Table<RoomEntity>().FirstOrDefault();
                    result = RoomConverter.ToModel(r);
                }
            }

            return result;
        }

        #endregion

        #region  Sensor

        /// <summary>
        /// Upsert by Id: the sensor is looked up by the model's Id, then that row is updated
        /// through the converter or a new entity is inserted. A null model returns false without
        /// touching the database.
        /// </summary>
        public bool CreateOrUpdate(SensorModel model)
        {
            var result = false;
            if (null != model)
            {
                lock (SyncRoot)
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        var isInsert = true;
                        var sensorEntity = cn.Table<SensorEntity>().FirstOrDefault(x => x.Id == model.Id);
                        if (null == sensorEntity) sensorEntity = SensorConverter.ToEntity(model);
                        else
                        {
                            isInsert = false;
                            sensorEntity = SensorConverter.UpdateEntity(sensorEntity, model);
                        }

                        var r = isInsert ? cn.Insert(sensorEntity) : cn.Update(sensorEntity);
                        result = 1 == r;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The result reflects only the sensor row: true when exactly one was deleted. Log and data
        /// rows are deleted by SensorId even when no sensor row was found, and their counts are not
        /// used.
        /// </summary>
        public bool Delete(SensorModel model)
        {
            var result = false;
            if (null != model)
            {
                lock (SyncRoot)
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        // Delete the sensor
                        var sensorEntity = cn.Table<SensorEntity>().FirstOrDefault(x => x.Id == model.Id);
                        if (null != sensorEntity)
                        {
                            var r = cn.Delete(sensorEntity);
                            if (1 == r) result = true;
                        }

                        // Also remove all logged data
                        var c = cn.Table<SensorDataLogEntity>().Delete(x => x.SensorId == model.Id);
                        c = cn.Table<SensorDataEntity>().Delete(x => x.SensorId == model.Id);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all sensors as models, in the order SQLite yields them; an empty table gives an
        /// empty list.
        /// </summary>
        public IList<SensorModel> ReadSensors()
        {
            List<SensorModel> result;
            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    result = cn.Table<SensorEntity>().Select(SensorConverter.ToModel).ToList();
                }
            }

            return result;
        }

        #endregion

        #region Sensor Data

        /// <summary>
        /// Same upsert-by-Id pattern as sensors, so a reading saved again with the same composed Id
        /// updates its row instead of adding one.
        /// </summary>
        public bool CreateOrUpdate(SensorDataModel model)
        {
            var result = false;
            if (null != model)
            {
                lock (SyncRoot)
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        var isInsert = true;
                        var sensorDataTable = cn.Table<SensorDataEntity>();
                        var sensorDataEntity = sensorDataTable.FirstOrDefault(x => x.Id == model.Id);
                        if (null == sensorDataEntity) sensorDataEntity = SensorDataConverter.ToEntity(model);
                        else
                        {
                            isInsert = false;
                            sensorDataEntity = SensorDataConverter.UpdateEntity(sensorDataEntity, model);
                        }

                        var r = isInsert ? cn.Insert(sensorDataEntity) : cn.Update(sensorDataEntity);
                        result = 1 == r;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every stored reading for all sensors, unfiltered and unsorted.
        /// </summary>
        public IList<SensorDataModel> ReadSensorData()
        {
            List<SensorDataModel> result;
            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    result = cn.Table<SensorDataEntity>().Select(SensorDataConverter.ToModel).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Upserts a single log entry by Id and leaves the sensor's other entries in place, unlike
        /// the list overload.
        /// </summary>
        public bool CreateOrUpdate(SensorDataLogModel model)
        {
            var result = false;
            if (null != model)
            {
                lock (SyncRoot)
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        var isInsert = true;
                        var sensorDataLogTable = cn.Table<SensorDataLogEntity>();
                        var sensorDataLogEntity = sensorDataLogTable.FirstOrDefault(x => x.Id == model.Id);
                        if (null == sensorDataLogEntity)
                            sensorDataLogEntity = SensorDataLogConverter.ToEntity(model);
                        else
                        {
                            isInsert = false;
                            sensorDataLogEntity = SensorDataLogConverter.UpdateEntity(sensorDataLogEntity, model);
                        }

                        var r = isInsert ? cn.Insert(sensorDataLogEntity) : cn.Update(sensorDataLogEntity);
                        result = 1 == r;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces whole logs: for each SensorId present in the list, all stored entries of that
        /// sensor are deleted and the given entries inserted, inside one transaction. Sensors
        /// absent from the list keep their logs. Null or empty input returns false. Example: two
        /// entries for S1 and three for S2 delete both sensors' old logs and insert five rows; the
        /// result is true when InsertAll returns 5.
        /// </summary>
        public bool CreateOrUpdate(IList<SensorDataLogModel> models)
        {
            var result = false;
            if (null != models && 0 < models.Count)
            {
                lock (SyncRoot)
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        var sensorDataLogTable = cn.Table<SensorDataLogEntity>();

                        // Make sure to update one sensor after the other
                        var modelsBySensorId = models.GroupBy(x => x.SensorId).OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.ToList());
                        // Gathers the entities of all sensors so they are written in a single
                        // InsertAll call.
                        var entities = new List<SensorDataLogEntity>();
                        // The deletes and the insert are one transaction, so a failing insert
                        // keeps the old logs.
                        cn.RunInTransaction(() =>
                        {
                            foreach (var modelsBySensor in modelsBySensorId)
                            {
                                var sensorId = modelsBySensor.Key;
                                var sensorModels = modelsBySensor.Value;

                                // The delete is by sensor, not by Id, so old entries beyond the
                                // new list do not linger. Example: a 10-entry log replaced by 6
                                // entries would otherwise keep entries 7 to 10.
                                var d = sensorDataLogTable.Delete(x => x.SensorId == sensorId);
                                entities.AddRange(sensorModels.Select(SensorDataLogConverter.ToEntity));
                            }

                            if (entities.Any())
                            {
                                var r = cn.InsertAll(entities);
                                // result is set inside the lambda, which RunInTransaction runs
                                // before returning, so the value is ready when the method returns.
                                result = r == entities.Count;
                            }
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one sensor's log sorted by LogNumber ascending; an unknown sensorId gives an
        /// empty list.
        /// </summary>
        public List<SensorDataLogModel> ReadSensorDataLog(string sensorId)
        {
            List<SensorDataLogModel> result;
            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    result = cn.Table<SensorDataLogEntity>()
                        .Where(x => x.SensorId == sensorId)
                        .OrderBy(x => x.LogNumber)
                        .Select(SensorDataLogConverter.ToModel)
                        .ToList();
                }
            }

            return result;
        }

        #endregion

        #region User

        /// <summary>
        /// A null model or an empty Id clears the table. An unknown Id is inserted without removing
        /// other rows, and a known Id is left as it is. Returns false only when an exception is
        /// caught, not when an insert is skipped.
        /// </summary>
        public bool CreateOrUpdate(UserModel user)
        {
            var result = true;
            lock (SyncRoot)
            {
                try
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        // Delete the user or if it is new created add it to the data base
                        if (null == user || string.IsNullOrEmpty(user.Id)) cn.DeleteAll<UserEntity>();
                        else
                        {
                            var userEntity = cn.Table<UserEntity>().FirstOrDefault(x => x.Id == user.Id);
                            if (null == userEntity)
                            {
                                userEntity = UserConverter.ToEntity(user);
                                // The converter may return null; then nothing is stored and the
                                // result stays true.
                                if (null != userEntity) cn.Insert(userEntity);
                            }
                            else
                            {
                                // Nothing to update actually as we have no user data
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the first user row; on an empty table the converter receives null.
        /// </summary>
        public UserModel ReadUser()
        {
            UserModel result;

            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    var r = cn.Table<UserEntity>().FirstOrDefault();
                    result = UserConverter.ToModel(r);
                }
            }

            return result;
        }

        #endregion

        #region Usage

        /// <summary>
        /// A null usage clears the table and returns false. Otherwise the first row gets
        /// LastSensorLogUpdate copied over, or a converted entity is inserted when none exists.
        /// Returns true only when exactly one row was inserted or updated; a caught exception gives
        /// false.
        /// </summary>
        public bool CreateOrUpdate(UsageModel usage)
        {
            var result = false;
            lock (SyncRoot)
            {
                try
                {
                    using (var connectionWrapper = _connectionWrapperFactory.Get())
                    {
                        var cn = connectionWrapper.Connection;

                        // Delete the usage or if it is new created add it to the data base
                        if (null == usage) cn.DeleteAll<UsageEntity>();
                        else
                        {
                            var usageEntity = cn.Table<UsageEntity>().FirstOrDefault();
                            if (null == usageEntity)
                            {
                                usageEntity = UsageConverter.ToEntity(usage);
                                if (null != usageEntity) result = 1 == cn.Insert(usageEntity);
                            }
                            else
                            {
                                // Only this field is written on update; other fields of the model
                                // are ignored here.
                                usageEntity.LastSensorLogUpdate = usage.LastSensorLogUpdate;
                                result = 1 == cn.Update(usageEntity);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }

            return result;
        }

        public UsageModel ReadUsage()
        {
            UsageModel result;

            lock (SyncRoot)
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    var r = cn.Table<UsageEntity>().FirstOrDefault();
                    result = UsageConverter.ToModel(r);
                }
            }

            // Never returns null: when the converter yields null, a new default UsageModel is
            // returned instead.
            return result ?? new UsageModel();
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Creates missing tables; CreateTable leaves existing tables and data in place. A failure
        /// is thrown to the caller, so no database without its tables is used.
        /// </summary>
        private void Initialize()
        {
            // The factory has to exist before any connection is opened, so it is built first.
            _connectionWrapperFactory = new ConnectionWrapperFactory(FileName);

            // Create the database model and the tables if they do not exist
            try
            {
                using (var connectionWrapper = _connectionWrapperFactory.Get())
                {
                    var cn = connectionWrapper.Connection;

                    // All six tables are created on one connection. For the in-memory store this
                    // is the shared connection, so the tables remain for later calls.
                    cn.CreateTable<UserEntity>();
                    cn.CreateTable<RoomEntity>();
                    cn.CreateTable<SensorEntity>();
                    cn.CreateTable<SensorDataEntity>();
                    cn.CreateTable<SensorDataLogEntity>();
                    cn.CreateTable<UsageEntity>();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
