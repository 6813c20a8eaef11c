/*
 * Records when sensor logs were last updated; null when none is recorded.
 */
using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class UsageModel
    {
        public DateTimeOffset? LastSensorLogUpdate { get; set; }
    }
}
