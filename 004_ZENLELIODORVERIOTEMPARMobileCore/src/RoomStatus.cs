/*
 * Possible room states; Unknown is the default value, zero.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public enum RoomStatus
    {
        Unknown,
        Ok,
        Attention,
        Error,
        UpdateOncePerHour
    }
}
