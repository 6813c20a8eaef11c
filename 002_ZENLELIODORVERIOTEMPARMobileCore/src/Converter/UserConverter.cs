/*
 * Converts between the user record and the user model, whose only mapped field is the Id.
 */
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Converter
{
    internal static class UserConverter
    {
        public static UserModel ToModel(UserEntity entity)
        {
            UserModel model = null;

            // The null-conditional check makes a null entity and an entity with a null or empty Id
            // both yield null, and ToEntity applies the same rule.
            if (!string.IsNullOrEmpty(entity?.Id))
            {
                model = new UserModel(entity.Id);
            }

            return model;
        }

        public static UserEntity ToEntity(UserModel model)
        {
            UserEntity entity = null;

            if (!string.IsNullOrEmpty(model?.Id))
            {
                entity = new UserEntity
                {
                    Id = model.Id
                };
            }

            return entity;
        }
    }
}
