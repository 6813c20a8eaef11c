/*
 * Copies the last sensor log update value between the usage record and the usage model; it is the
 * only field mapped, and no id or timestamps are set on the entity.
 */
using System;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class UsageConverter
    {
        public static UsageModel ToModel(UsageEntity entity)
        {
            UsageModel model = null;

            if (entity != null)
            {
                // A null entity or model gives null in either direction.
                model = new UsageModel
                {
                    LastSensorLogUpdate = entity.LastSensorLogUpdate
                };
            }

            return model;
        }

        public static UsageEntity ToEntity(UsageModel model)
        {
            UsageEntity entity = null;

            if (model != null)
            {
                entity = new UsageEntity
                {
                    LastSensorLogUpdate = model.LastSensorLogUpdate
                };
            }

            return entity;
        }
    }
}
