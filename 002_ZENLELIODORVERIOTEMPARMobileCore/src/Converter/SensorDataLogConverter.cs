/*
 * Converts logged sensor samples, each tied to a sensor id and a log number, between the stored
 * record and the model. ToEntity sets the identity, owning sensor and timestamps, then
 * UpdateEntity copies log number, interval, temperature and humidity.
 */
using System;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class SensorDataLogConverter
    {
        public static SensorDataLogModel ToModel(SensorDataLogEntity entity)
        {
            SensorDataLogModel model = null;

            if (entity != null)
            {
                // The model is built from entity values alone; the entity's Id is not passed to
                // its constructor.
                model = new SensorDataLogModel(entity.SensorId, entity.LogNumber, entity.LogInterval,
                    entity.Temperature, entity.Humidity);
            }

            return model;
        }

        public static SensorDataLogEntity ToEntity(SensorDataLogModel model)
        {
            SensorDataLogEntity entity = null;

            if (model != null)
            {
                // SensorId is set only here; UpdateEntity never changes it, so an existing log row
                // stays attached to the same sensor.
                entity = new SensorDataLogEntity
                {
                    Id = model.Id,
                    SensorId = model.SensorId,

                    CreatedAt = DateTimeOffset.Now,
                    UpdatedAt = null,
                    DeletedAt = null
                };

                entity = UpdateEntity(entity, model);
            }

            return entity;
        }

        public static SensorDataLogEntity UpdateEntity(SensorDataLogEntity entity, SensorDataLogModel model)
        {
            if ((entity != null) && (model != null))
            {
                entity.LogNumber = model.LogNumber;
                entity.LogInterval = model.LogInterval;
                entity.Temperature = model.Temperature;
                entity.Humidity = model.Humidity;
            }

            return entity;
        }
    }
}
