/*
 * Timestamps shared by every entity: a non-nullable creation time and optional update and deletion
 * times.
 */
using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    internal abstract class EntityBase
    {
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public DateTimeOffset? DeletedAt { get; set; }
    }
}
