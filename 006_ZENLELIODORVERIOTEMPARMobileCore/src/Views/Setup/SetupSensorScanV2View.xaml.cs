/*
 * Code-behind for a sensor-scan setup view that forwards page selection and deselection to its
 * view model's appearing and disappearing hooks when the binding context is that view model type.
 * A nested template selector gives the item whose Id is "refresh_id" a refresh view and other
 * sensor items a normal sensor view. Selection changes are copied into each non-refresh item's
 * IsSelected flag, and a change that adds or removes the refresh item runs the scan command.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup.Controls;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetupSensorScanV2View : ContentView, IPageSelectionAware
	{
		public SetupSensorScanV2View()
		{
			InitializeComponent();
			// Set after InitializeComponent, which creates _collectionView.
			_collectionView.ItemTemplate = new TemplateSelector();
		}

		public async Task OnPageSelectedAsync()
		{
			if (BindingContext is SetupSensorScanV2ViewModel viewModel)
			{
				await viewModel.OnViewAppearingAsync();
			}
		}

		public async Task OnPageDeselectedAsync()
		{
			if (BindingContext is SetupSensorScanV2ViewModel viewModel)
			{
				await viewModel.OnViewDisappearingAsync();
			}
		}

		private void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (BindingContext is not SetupSensorScanV2ViewModel viewModel)
				return;
			if (viewModel.SelectableSensors == null)
				return;
			var current = e.CurrentSelection.Select(x => x as SelectableSensorItem).ToList();
			var previous = e.PreviousSelection.Select(x => x as SelectableSensorItem).ToList();

			// The refresh item is skipped, so its IsSelected flag is never set here.
			foreach (var sensorItem in viewModel.SelectableSensors.Where(x => !"refresh_id".Equals(x.Id)))
			{
				sensorItem.IsSelected = current.Contains(sensorItem);
			}
			
			// Except of larger minus smaller yields the added or removed items: previous {A},
			// current {A, refresh} gives {refresh}, so a scan runs.
			if (previous.Count != current.Count)
			{
				var larger = previous.Count < current.Count ? current : previous;
				var smaller = previous.Count < current.Count ? previous : current;
				var itemChanged = larger.Except(smaller);
				
				if (itemChanged.Any(x => "refresh_id".Equals(x.Id)))
				{
					viewModel.CmdScan.Execute(null);
				}
			}
		}
		
		public class TemplateSelector : DataTemplateSelector{
			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				DataTemplate dataTemplate = null;

				if (item is SelectableSensorItem selectableSensor)
				{
					if ("refresh_id".Equals(selectableSensor.Id))
					{
						dataTemplate = new DataTemplate(() => new SelectableSensorItemRefreshView());
					}
					else
					{
						dataTemplate = new DataTemplate(() => new SelectableSensorItemView());
					}
				}
				// Items that are not SelectableSensorItem get a null template.
				return dataTemplate;
			}
		}
	}
}
