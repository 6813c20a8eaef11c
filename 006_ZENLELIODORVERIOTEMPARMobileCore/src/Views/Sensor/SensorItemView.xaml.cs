using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Effects;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorItemView : ContentView
    {
        private bool _isBeingDragged;
        private Point _pressPoint;
        private long _touchId;

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorItemView"/> class.
        /// </summary>
        public SensorItemView()
        {
            // This constructor attaches no touch effect and leaves SensorId and SensorDisplayName
            // null, so a tile built this way can't be dragged.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorItemView"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor identifier.</param>
        /// <param name="sensorDisplayName">Display name of the sensor.</param>
        public SensorItemView(string sensorId, string sensorDisplayName)
        {
            InitializeComponent();

            SensorId = sensorId;
            SensorDisplayName = sensorDisplayName;

            TouchEffect touchEffect = new TouchEffect { Capture = true };
            touchEffect.TouchAction += OnTouchEffectAction;
            Effects.Add(touchEffect);

            SensorIdLabel.Text = sensorDisplayName;
        }

        /// <summary>
        /// Gets the sensor identifier.
        /// </summary>
        public string SensorId { get; }

        /// <summary>
        /// Gets the display name of the sensor.
        /// </summary>
        public string SensorDisplayName { get; }

        /// <summary>
        /// Occurs when [touch released].
        /// </summary>
        public event EventHandler TouchReleased;

        /// <summary>
        /// Called when [touch effect action].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="TouchActionEventArgs"/> instance containing the event data.</param>
        private void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:

                    // Only the first press starts a drag; later presses are ignored until the
                    // tracked touch is released.
                    if (!_isBeingDragged)
                    {
                        _isBeingDragged = true;
                        _touchId = args.Id;
                        _pressPoint = args.Position;

                        // Raising the tile puts it above its siblings while it is dragged. This
                        // happens only when the parent is an AbsoluteLayout.
                        if (Parent is AbsoluteLayout absoluteLayout)
                        {
                            absoluteLayout.RaiseChild(this);
                        }
                    }
                    break;

                case TouchActionType.Moved:

                    if (_isBeingDragged && _touchId == args.Id)
                    {
                        // Each move adds its offset from the original press point, not from the
                        // previous move. Press at (10,10) then move to (15,12) shifts the tile by
                        // (5,2).
                        TranslationX += args.Position.X - _pressPoint.X;
                        TranslationY += args.Position.Y - _pressPoint.Y;
                    }
                    break;

                case TouchActionType.Released:

                    // A release from any other touch id is ignored, so TouchReleased fires once
                    // per drag, only for the touch that started it.
                    if (_isBeingDragged && _touchId == args.Id)
                    {
                        _isBeingDragged = false;
                        TouchReleased?.Invoke(this, EventArgs.Empty);
                    }
                    break;
            }
        }
    }
}
