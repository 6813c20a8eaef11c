/*
 * Maps the stored room record to the room model and back, with RoomEntity as the persisted shape
 * and RoomModel as the app-facing one. Scalar limits copy across directly, the temperature unit
 * travels as an int, and the sensor id list and sensor position map are kept on the entity as JSON
 * text. ToEntity stamps a new identity and creation time, then hands all data fields to
 * UpdateEntity, so new and existing rows share one copy path.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class RoomConverter
    {
        public static RoomModel ToModel(RoomEntity entity)
        {
            RoomModel model = null;

            if (entity != null)
            {
                // The int-to-enum cast does no range check, so a stored 7 with no matching
                // TemperatureUnit member yields an unnamed enum value. The two JSON columns are
                // read with Newtonsoft, so a column holding the text null gives a null list or
                // dictionary.
                model = new RoomModel
                {
                    Description = entity.Description,
                    TemperatureUnit = (TemperatureUnit)entity.TemperatureUnit,
                    TemperatureLimitMin = entity.TemperatureLimitMin,
                    TemperatureLimitMax = entity.TemperatureLimitMax,
                    HumidityLimitMin = entity.HumidityLimitMin,
                    HumidityLimitMax = entity.HumidityLimitMax,
                    TemperatureGradientLimit = entity.TemperatureGradientLimit,
                    TemperatureVelocityPerHourLimit = entity.TemperatureVelocityPerHourLimit,
                    TemperatureVelocityPerDayLimit = entity.TemperatureVelocityPerDayLimit,

                    SensorIds = JsonConvert.DeserializeObject<List<string>>(entity.SensorIds),
                    SensorPositions = JsonConvert.DeserializeObject<Dictionary<string, int>>(entity.SensorPositions)
                };
            }

            return model;
        }

        public static RoomEntity ToEntity(RoomModel model)
        {
            RoomEntity entity = null;

            if (model != null)
            {
                // Guid.NewGuid runs on every call, so converting the same model twice gives two
                // entities with different ids; UpdatedAt and DeletedAt start null.
                entity = new RoomEntity
                {
                    Id = Guid.NewGuid(),
                    CreatedAt = DateTimeOffset.Now,
                    UpdatedAt = null,
                    DeletedAt = null
                };

                entity = UpdateEntity(entity, model);
            }

            return entity;
        }

        public static RoomEntity UpdateEntity(RoomEntity entity, RoomModel model)
        {
            if ((entity != null) && (model != null))
            {
                entity.Description = model.Description;
                entity.TemperatureUnit = (int)model.TemperatureUnit;
                entity.TemperatureLimitMin = model.TemperatureLimitMin;
                entity.TemperatureLimitMax = model.TemperatureLimitMax;
                entity.HumidityLimitMin = model.HumidityLimitMin;
                entity.HumidityLimitMax = model.HumidityLimitMax;
                entity.TemperatureGradientLimit = model.TemperatureGradientLimit;
                entity.TemperatureVelocityPerHourLimit = model.TemperatureVelocityPerHourLimit;
                entity.TemperatureVelocityPerDayLimit = model.TemperatureVelocityPerDayLimit;

                entity.SensorIds = JsonConvert.SerializeObject(model.SensorIds);
                entity.SensorPositions = JsonConvert.SerializeObject(model.SensorPositions);
            }

            return entity;
        }
    }
}
