/*
 * Sets up the dashboard page, which shows a list of room and sensor cards and a toolbar built for
 * each platform. The constructor fills the list with cards by the type of each item. Each time a
 * DashboardViewModel becomes the binding context, the toolbar is cleared and rebuilt, with its
 * commands bound by name to that view model. iOS gets one icon item for a menu, and Android gets
 * five text items in the overflow menu.
 */
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ViewModelContentPage<DashboardViewModel>
    {
        public DashboardView()
        {
            StatusBarStyle = StatusBarStyle.WhiteText;
            InitializeComponent();
            // Set after InitializeComponent, so this selector replaces any item template the XAML
            // gives the list.
            _listView.ItemTemplate = new DashboardDataTemplateSelector();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the toolbar as it was.
            if (BindingContext is DashboardViewModel viewModel)
            {
                // Clearing first keeps items from piling up when the binding context is set more
                // than once.
                ToolbarItems.Clear();

                if (Device.RuntimePlatform == "iOS")
                {
                    var toolbarItemMenu = new ToolbarItem
                    {
                        IconImageSource = ImageSource.FromFile("baseline_more_vert_white_24pt"),
                        Order = ToolbarItemOrder.Primary
                    };
                    // The path is resolved against the binding context, so it follows the view
                    // model rather than holding this instance's command.
                    toolbarItemMenu.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdToolbarMenu));
                    ToolbarItems.Insert(0, toolbarItemMenu);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    var toolbarItemInformation = new ToolbarItem
                    {
                        Text = viewModel.LocInformation,
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItemInformation.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdInformation));
                    
                    var toolbarItemTips = new ToolbarItem
                    {
                        Text = viewModel.LocTips,
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItemTips.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdTips));
                    
                    var toolbarItemSensorHelp = new ToolbarItem
                    {
                        Text = viewModel.LocSensorHelp,
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItemSensorHelp.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdShowSensorHelp));

                    var toolbarItemLogout = new ToolbarItem
                    {
                        Text = viewModel.LocLogout,
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItemLogout.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdLogout));

                    var toolbarItemExportData = new ToolbarItem
                    {
                        Text = "Export data",
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItemExportData.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.CmdDataExport));


                    // Items are shown in the order they are added.
                    ToolbarItems.Add(toolbarItemInformation);
                    ToolbarItems.Add(toolbarItemTips);
                    ToolbarItems.Add(toolbarItemSensorHelp);
                    ToolbarItems.Add(toolbarItemLogout);
                    ToolbarItems.Add(toolbarItemExportData);
                }
            }
        }

        /// <summary>
        /// Picks a card view for each list item by the item's view model type.
        /// </summary>
        private class DashboardDataTemplateSelector : DataTemplateSelector
        {
            private readonly DataTemplate _roomCardDataTemplate;
            private readonly DataTemplate _sensorCardDataTemplate;

            public DashboardDataTemplateSelector()
            {
                // Each template is built once per selector and reused for every matching item,
                // while each use of a template creates a new cell and card.
                _roomCardDataTemplate = new DataTemplate(() => new ViewCell { View = new RoomCardView()});
                _sensorCardDataTemplate = new DataTemplate(() => new ViewCell { View = new SensorCardView()});
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // An item that is neither a room nor a sensor view model gets null.
                DataTemplate returnValue = null;
                if (item is RoomItemViewModel)
                {
                    returnValue = _roomCardDataTemplate;
                }
                else if (item is SensorItemViewModel)
                {
                    returnValue = _sensorCardDataTemplate;
                }
                return returnValue;
            }
        }
    }
}
