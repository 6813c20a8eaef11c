/*
 * Shows the setup flow as a carousel of page views. Each page's view is chosen by the type of its
 * view model, and pages that implement IPageSelectionAware are told when they are left and when
 * they are entered. The constructor installs the nested template selector and the position
 * handler. OnBindingContextChanged rebuilds toolbar items for each platform, binds them to
 * commands on the new SetupViewModel, and subscribes again to its CurrentPageIndex stream after
 * releasing the earlier subscription.
 */
using System;
using System.Reactive.Linq;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupPage : ViewModelContentPage<SetupViewModel>
    {
        /// <summary>
        /// Kept so that a later rebinding can dispose the earlier subscription before making a new
        /// one; stays null while no view model with pages is bound.
        /// </summary>
        private IDisposable _pageUpdateSubscription;

        public SetupPage() : base()
        {
            StatusBarStyle = StatusBarStyle.WhiteText;
            InitializeComponent();

            // Set after InitializeComponent, because that call is what creates the named
            // _carouselView field.
            _carouselView.ItemTemplate = new TemplateSelector();
            _carouselView.PositionChanged += CarouselViewOnPositionChanged;
        }

        /// <summary>
        /// The carousel does not wait for this async void handler, but inside it the deselect call
        /// finishes before the select call starts, so a page is always left before the next one is
        /// entered.
        /// </summary>
        private async void CarouselViewOnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (sender is CarouselView carouselView)
            {
                var visibleView = carouselView.VisibleViews;
                var count = visibleView.Count;
                // Only a two-view snapshot is handled. The views stand in their carousel order, so
                // moving back the page being left is index 1 and the page arriving index 0. Any
                // other count skips both notifications.
                if (2 == count)
                {
                    // Going forward, for example from position 1 to 2, back is false, so index 0
                    // is deselected and index 1 is selected.
                    var back = e.CurrentPosition < e.PreviousPosition;
                    var deselectedView = visibleView[back ? 1 : 0];
                    if (deselectedView is IPageSelectionAware deselectedPage)
                    {
                        await deselectedPage.OnPageDeselectedAsync();
                    }

                    var selectedView = visibleView[back ? 0 : 1];
                    if (selectedView is IPageSelectionAware selectedPage)
                    {
                        await selectedPage.OnPageSelectedAsync();
                    }
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Releasing the old subscription and clearing the toolbar first stops items from
            // piling up on each rebinding and leaves nothing attached when the new context is not
            // a SetupViewModel.
            _pageUpdateSubscription?.Dispose();
            _pageUpdateSubscription = null;
            ToolbarItems.Clear();
            if (BindingContext is SetupViewModel setupViewModel)
            {
                // iOS gets one primary overflow icon, inserted first and bound to CmdToolbarMenu.
                // Android gets two secondary menu entries instead.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var toolbarMenuItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = ImageSource.FromFile("baseline_more_vert_white_24pt"),
                    };
                    // The command is bound by path rather than assigned, so it resolves against
                    // the binding context the item shares with the page.
                    toolbarMenuItem.SetBinding(MenuItem.CommandProperty, "CmdToolbarMenu");
                    ToolbarItems.Insert(0, toolbarMenuItem);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    var toolbarMenuItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = setupViewModel.LocInformation,    
                    };
                    toolbarMenuItem.SetBinding(MenuItem.CommandProperty, "CmdInformation");
                    var toolbarMenuItem2 = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Text = setupViewModel.LocLogout,    
                    };
                    toolbarMenuItem2.SetBinding(MenuItem.CommandProperty, "CmdLogout");
                    ToolbarItems.Add(toolbarMenuItem);
                    ToolbarItems.Add(toolbarMenuItem2);
                }
                // The subscription is made only when Pages is non-null.
                if (setupViewModel.Pages != null)
                {
                    _pageUpdateSubscription = setupViewModel
                        .CurrentPageIndex
                        .Subscribe(pageIndex => { });
                }
            }

            // Base runs after the toolbar is rebuilt, so the new items are in place when the page
            // passes on its binding context.
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Checks the item against six view model types in order, and the first match wins. An item
        /// of any other type gets a null template.
        /// </summary>
        class TemplateSelector : DataTemplateSelector
        {
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                DataTemplate selectedTemplate = null;

                if (item is SetupSensorActivationViewModel)
                {
                    // Each template's factory captures this item, so every view built from the
                    // template binds to the same view model.
                    selectedTemplate = new DataTemplate(() => new SetupSensorActivationView { BindingContext = item });
                }
                else if (item is SetupBleActivationViewModel)
                {
                    selectedTemplate = new DataTemplate(() => new SetupBleActivationView { BindingContext = item });
                }
                else if (item is SetupRoomConfigViewModel)
                {
                    selectedTemplate = new DataTemplate(() => new SetupRoomConfigView { BindingContext = item });
                }
                else if (item is SetupSensorScanV2ViewModel)
                {
                    selectedTemplate = new DataTemplate(() => new SetupSensorScanV2View { BindingContext = item });
                }
                else if (item is SetupSensorPlacementV2ViewModel)
                {
                    selectedTemplate = new DataTemplate(() => new SetupSensorPlacementV2View { BindingContext = item });
                }
                else if (item is SetupSensorConfigViewModel)
                {
                    selectedTemplate = new DataTemplate(() => new SetupSensorConfigView { BindingContext = item });
                }

                return selectedTemplate;
            }
        }
    }
}
