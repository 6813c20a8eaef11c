/*
 * Event handler delegate and arguments describing one touch, whose values are set once in the
 * constructor.
 */
using System;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Effects
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

	public class TouchActionEventArgs : EventArgs
	{
		public TouchActionEventArgs(long id, TouchActionType type, Point position, bool isInContact)
		{
			Id = id;
			Type = type;
			Position = position;
			IsInContact = isInContact;
		}

		/// <summary>
		/// The private setters keep all four values read-only outside this class after
		/// construction.
		/// </summary>
		public long Id { private set; get; }

		public TouchActionType Type { private set; get; }

		public Point Position { private set; get; }

		public bool IsInContact { private set; get; }
	}
}
