/*
 * Converts single sensor readings between the stored record and the model. ToModel rebuilds the
 * model through its constructor from timestamp, sensor and device ids, signal strength,
 * temperature, humidity, battery level and log settings; ToEntity keeps the model's Id, stamps the
 * creation time and then copies the reading through UpdateEntity.
 */
using System;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class SensorDataConverter
    {
        public static SensorDataModel ToModel(SensorDataEntity entity)
        {
            SensorDataModel model = null;

            if (entity != null)
            {
                // UpdateEntity stores device ids in Guid N format; text that fails to parse
                // becomes Guid.Empty instead of stopping the conversion.
                if (!Guid.TryParse(entity.DeviceId, out var deviceId))
                {
                    deviceId = Guid.Empty;
                }

                model = new SensorDataModel(entity.Timestamp, entity.SensorId, deviceId,
                    entity.RSSI, entity.Temperature, entity.Humidity, entity.BatteryLevel,
                    entity.LogInterval, entity.LogCount);
            }

            return model;
        }

        public static SensorDataEntity ToEntity(SensorDataModel model)
        {
            SensorDataEntity entity = null;

            if (model != null)
            {
                entity = new SensorDataEntity
                {
                    Id = model.Id,
                    CreatedAt = DateTimeOffset.Now,
                    UpdatedAt = null,
                    DeletedAt = null
                };

                // UpdateEntity leaves Id, CreatedAt, UpdatedAt and DeletedAt alone, so it can also
                // refresh an existing row without changing its identity.
                entity = UpdateEntity(entity, model);
            }

            return entity;
        }

        public static SensorDataEntity UpdateEntity(SensorDataEntity entity, SensorDataModel model)
        {
            if ((entity != null) && (model != null))
            {
                entity.SensorId = model.SensorId;
                entity.DeviceId = model.DeviceId.ToString("N");

                entity.Timestamp = model.Timestamp;
                entity.RSSI = model.RSSI;
                entity.Temperature = model.Temperature;
                entity.Humidity = model.Humidity;
                entity.BatteryLevel = model.BatteryLevel;
                entity.LogInterval = model.LogInterval;
                entity.LogCount = model.LogCount;
            }

            return entity;
        }
    }
}
