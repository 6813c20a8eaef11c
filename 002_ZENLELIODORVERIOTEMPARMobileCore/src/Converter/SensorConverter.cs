/*
 * Converts sensor records to sensor models and back. The device id is a Guid on the model and 32
 * hex digits without hyphens (format N) on the entity, and Guid.TryParse reads that format back.
 * The distance map is stored as JSON text. ToEntity fills only identity, device id and timestamps;
 * name, description, calibration, distance map and logging fields are written only by
 * UpdateEntity.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class SensorConverter
    {
        public static SensorModel ToModel(SensorEntity entity)
        {
            SensorModel model = null;

            if (entity != null)
            {
                // An entity whose DeviceId does not parse still converts, with Guid.Empty as its
                // device id.
                if (!Guid.TryParse(entity.DeviceId, out var guid))
                {
                    guid = Guid.Empty;
                }

                model = new SensorModel(entity.Id, guid)
                {
                    Name = entity.Name,
                    Description = entity.Description,
                    TemperatureCalibration = entity.TemperatureCalibration,
                    HumidityCalibration = entity.HumidityCalibration,
                    LogInterval = entity.LogInterval,
                    LogIntervalTimestamp = entity.LogIntervalTimestamp
                };

                // A null or empty column skips deserialization, leaving DistanceMap as the
                // SensorModel constructor sets it.
                if (!string.IsNullOrEmpty(entity.DistanceMap))
                {
                    model.DistanceMap = JsonConvert.DeserializeObject<Dictionary<string, double >>(entity.DistanceMap);
                }
            }

            return model;
        }

        public static SensorEntity ToEntity(SensorModel model)
        {
            SensorEntity entity = null;

            if (model != null)
            {
                entity = new SensorEntity
                {
                    Id = model.Id,
                    DeviceId = model.DeviceId.ToString("N"),

                    CreatedAt = DateTimeOffset.Now,
                    UpdatedAt = null,
                    DeletedAt = null
                };
            }

            return entity;
        }

        public static SensorEntity UpdateEntity(SensorEntity entity, SensorModel model)
        {
            if ((entity != null) && (model != null))
            {
                // Note: We will not update the Id or CreatedAt!

                entity.DeviceId = model.DeviceId.ToString("N");
                // Null name and description are stored as empty strings, so reading them back
                // gives empty text rather than null.
                entity.Name = model.Name != null ? model.Name : string.Empty;
                entity.Description = model.Description != null ? model.Description : string.Empty;
                entity.TemperatureCalibration = model.TemperatureCalibration;
                entity.HumidityCalibration = model.HumidityCalibration;

                if (model.DistanceMap != null)
                {
                    // If serialization throws, the exception is dropped and the entity keeps its
                    // previous DistanceMap text.
                    try
                    {
                        entity.DistanceMap = JsonConvert.SerializeObject(model.DistanceMap);
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    // A null map clears the column, which ToModel then skips.
                    entity.DistanceMap = null;
                }

                entity.LogInterval = model.LogInterval;
                entity.LogIntervalTimestamp = model.LogIntervalTimestamp;
            }

            return entity;
        }
    }
}
