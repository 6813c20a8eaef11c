/*
 * Stores the usage record. The Id getter returns a constant and the setter ignores its value, so
 * every row has the same primary key.
 */
using System;
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    internal class UsageEntity : EntityBase
    {
        [PrimaryKey]
        public string Id { get => "usage"; set { } }
        public DateTimeOffset? LastSensorLogUpdate { get; set; }
    }
}
