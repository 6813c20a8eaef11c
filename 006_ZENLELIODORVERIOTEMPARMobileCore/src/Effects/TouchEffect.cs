/*
 * Routing effect that resolves to its platform effect by the id "Tempar.TouchEffect" and relays
 * touch events to subscribers.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Effects
{
	public class TouchEffect : RoutingEffect
	{
		public event TouchActionEventHandler TouchAction;

		public TouchEffect() : base("Tempar.TouchEffect")
		{
		}

		public bool Capture { set; get; }

		public void OnTouchAction(Element element, TouchActionEventArgs args)
		{
			// The element becomes the event's sender; with no subscribers nothing happens.
			TouchAction?.Invoke(element, args);
		}
	}
}
