/*
 * Places sensor tiles on a 3x3 grid inside an absolute layout and lets the user drag them between
 * cells. When the page is selected, Update works out each cell's tile origin once from the
 * layout's current size, draws sensors that already have a position, then gives default positions
 * to the rest when there are enough defaults. When a tile is released, it snaps to the nearest
 * cell if the view model accepts that position. The coordinate map is filled by Update and read by
 * the release handler, so Update must run before a tile can snap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetupSensorPlacementV2View : ContentView, IPageSelectionAware
	{
		/// <summary>
		/// Maps cell numbers 1 to 9, counted row by row from the top-left, to the top-left
		/// translation of a tile centred in that cell; it is built only on the first Update, so a
		/// later layout resize does not change it.
		/// </summary>
		private Dictionary<int, Point> _sensorCoordinatesForPosition;

		public SetupSensorPlacementV2View()
		{
			InitializeComponent();
		}

		public Task OnPageSelectedAsync()
		{
			if (BindingContext is SetupSensorPlacementV2ViewModel viewModel)
			{
				Update(viewModel.Sensors);
			}

			return Task.CompletedTask;
		}

		public Task OnPageDeselectedAsync()
		{
			return Task.CompletedTask;
		}

		private void Update(List<Models.SensorModel> sensors)
		{
			if (BindingContext is SetupSensorPlacementV2ViewModel viewModel)
			{
				double absoluteLayoutWidth = absoluteLayout.Width;
				double absoluteLayoutHeight = absoluteLayout.Height;

				double itemViewWidth = absoluteLayoutWidth / 3;
				double itemViewHeight = absoluteLayoutHeight / 3;

				if (_sensorCoordinatesForPosition == null)
				{
					_sensorCoordinatesForPosition = new Dictionary<int, Point>();
					for (int row = 0; row < 3; row++)
					{
						for (int column = 0; column < 3; column++)
						{
							// The cell centre is width*(2*column+1)/6; with width 300 and column 1
							// that is 150, minus half of a 100-wide tile gives x = 50.
							double x = absoluteLayoutWidth * (1 + column * 2) / 6 - itemViewWidth / 2;
							double y = absoluteLayoutHeight * (1 + row * 2) / 6 - itemViewHeight / 2;

							_sensorCoordinatesForPosition[row * 3 + column + 1] = new Point(x, y);
						}
					}
				}

				// layout already assigned sensors
				absoluteLayout.Children.Clear();
				foreach (var sensor in sensors)
				{
					int? position = viewModel.GetSensorPosition(sensor.Id);
					if (position != null)
					{
						var point = _sensorCoordinatesForPosition[(int) position];

						AddSensorItemView(sensor.Id, sensor.DisplayName, point.X, point.Y, itemViewWidth, itemViewHeight);
					}
				}

				// layout sensors without position
				var sensorsWithoutPosition = sensors.Where(x => viewModel.GetSensorPosition(x.Id) == null).ToList();
				var defaultSensorPositions = viewModel.GetDefaultSensorPositions();
				// Defaults apply only when all sensors, not just the unplaced ones, fit in the
				// default list; otherwise unplaced sensors are not drawn.
				if (defaultSensorPositions != null && sensors.Count <= defaultSensorPositions.Length)
				{
					for (int i = 0; i < sensorsWithoutPosition.Count; i++)
					{
						var sensor = sensorsWithoutPosition[i];
						// The returned position, not the requested default, decides where the tile
						// is drawn.
						int position = viewModel.SetSensorPosition(sensor.Id, defaultSensorPositions[i]);

						var point = _sensorCoordinatesForPosition[position];
						AddSensorItemView(sensor.Id, sensor.DisplayName, point.X, point.Y, itemViewWidth, itemViewHeight);
					}
				}
			}
		}

		private void AddSensorItemView(string sensorId, string displayName, double x, double y, double width, double height)
		{
			var sensorItemView = new SensorItemView(sensorId, displayName)
			{
				TranslationX = x,
				TranslationY = y,
				WidthRequest = width,
				HeightRequest = height
			};

			absoluteLayout.Children.Add(sensorItemView);
			sensorItemView.TouchReleased += SensorItemViewOnTouchReleased;
		}

		private void SensorItemViewOnTouchReleased(object sender, EventArgs args)
		{
			if (sender is SensorItemView sensorItemView)
			{
				int position = NearestPosition(new Point(sensorItemView.TranslationX, sensorItemView.TranslationY));

				if (BindingContext is SetupSensorPlacementV2ViewModel viewModel)
				{
					position = viewModel.SetSensorPosition(sensorItemView.SensorId, position);
					// An out-of-range result leaves the tile where it was dropped.
					if (position >= 1 && position <= 9)
					{
						var point = _sensorCoordinatesForPosition[position];
						sensorItemView.TranslateTo(point.X, point.Y, easing: Easing.CubicInOut);
					}
				}
			}
		}

		/// <summary>
		/// Compares the tile's top-left with each cell's stored top-left; on a tie the lower cell
		/// number wins.
		/// </summary>
		private int NearestPosition(Point point)
		{
			int index = -1;
			double distance = double.MaxValue;

			for (int i = 1; i <= 9; i++)
			{
				var position = _sensorCoordinatesForPosition[i];

				double d = Distance(point, position);
				if (d < distance)
				{
					distance = d;
					index = i;
				}

			}

			return index;
		}

		private double Distance(Point point1, Point point2)
		{
			return Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
		}
	}
}
