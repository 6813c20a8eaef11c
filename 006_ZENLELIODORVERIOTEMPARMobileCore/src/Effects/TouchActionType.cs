/*
 * Touch phases, from entering through to cancellation, carried in TouchActionEventArgs.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Effects
{
	public enum TouchActionType
	{
		Entered,
		Pressed,
		Moved,
		Released,
		Exited,
		Cancelled
	}
}
