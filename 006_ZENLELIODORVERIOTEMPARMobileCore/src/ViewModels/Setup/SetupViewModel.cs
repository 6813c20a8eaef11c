using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using CommonServiceLocator;
using Xamarin.Essentials;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    /*
     * In general design, each setup step will be a ViewModel. This SetupViewModel will sort of function
     * as a "controller" without a View (other setup steps will be the "Views").
     * It'll counter the currently displayed setup step as well as set the view to the next setup step.
     */
    public class SetupViewModel : ViewModel, ISetupStepController
    {
        #region Members
        /// <summary>
        /// Drives the setup steps without a view of its own. Pages is built in InitializeAsync, and
        /// NextAsync and BackAsync move CurrentPage while calling each step's appear and disappear
        /// hooks.
        /// </summary>
        private readonly IBleScanner _bleScanner;
        private readonly BehaviorSubject<int> _currentPageIndexSubj;

        private ViewModel _currentPage;
        private List<ViewModel> _pages;

        public string LocTitle => Strings.setup_title;

        public string TitleWithPageCounter
        {
            get
            {
                var title = LocTitle;
                // Shows the 1-based position, e.g. the third of six pages reads "(3/6)". IndexOf
                // returns -1 for a page not in the list, which would show as 0.
                if (Pages != null && 0 < Pages.Count && _currentPage != null)
                {
                    var index = Pages.IndexOf(_currentPage) + 1;
                    var count = Pages.Count;
                    title = $"{LocTitle} ({index}/{count})";
                }

                return title;
            }
        }

        public List<ViewModel> Pages
        {
            get => _pages;
            set
            {
                _pages = value;
                RaisePropertyChanged("Pages");
            }
        }

        public ViewModel CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                RaisePropertyChanged("CurrentPage");
                RaisePropertyChanged("TitleWithPageCounter");
                RaisePropertyChanged("CanNavigateBack");
                // The step asks this controller, so it is told once the controller points at it.
                _currentPage?.RaisePropertyChanged("CanNavigateBack");
            }
        }
        #endregion

        public SetupViewModel(IBleScanner bleScanner)
        {
            _bleScanner = bleScanner;

            _currentPageIndexSubj = new BehaviorSubject<int>(0);
        }

        public async Task NextAsync()
        {
            // With no current page, the first call starts at index 0. That is how
            // OnViewAppearingAsync starts the flow.
            var nextIndex = 0;

            if (CurrentPage != null)
            {
                nextIndex = Pages.IndexOf(CurrentPage) + 1;
            }

            // Going past the last page ends setup and opens the dashboard. Pages must already be
            // set, or this throws.
            if (nextIndex < Pages.Count)
            {
                if (CurrentPage != null)
                {
                    await CurrentPage.OnViewDisappearingAsync();
                }

                var nextPage = Pages[nextIndex];
                // The next page's appearing hook runs before it becomes CurrentPage, so its data
                // is loaded before the view binds to it.
                await nextPage.OnViewAppearingAsync();
                CurrentPage = nextPage;

                _currentPageIndexSubj.OnNext(nextIndex);
            }
            else
            {
                await Navigation.NavigateToAsync<DashboardViewModel>();
            }
        }

        public bool CanNavigateBack
        {
            get
            {
                // False on the first page, so Back is shown only from the second step on.
                var canNav = CurrentPage != null && Pages != null && 0 < Pages.IndexOf(CurrentPage);
                return canNav;
            }
        }

        public async Task BackAsync()
        {
            if (CurrentPage != null)
            {
                var prevIndex = Pages.IndexOf(CurrentPage) - 1;
                // On the first page this does nothing. There is no step to return to.
                if (0 <= prevIndex)
                {
                    await CurrentPage?.OnViewDisappearingAsync();
                    var previousPage = Pages[prevIndex];
                    await previousPage.OnViewAppearingAsync();
                    CurrentPage = previousPage;

                    _currentPageIndexSubj.OnNext(prevIndex);
                }
            }
        }

        /// <summary>
        /// Replays the latest index to new subscribers, starting at 0 before any navigation.
        /// </summary>
        public IObservable<int> CurrentPageIndex => _currentPageIndexSubj;

        public override async Task InitializeAsync(object payload)
        {
            await base.InitializeAsync(payload);

            // Any payload that is not Args leaves Pages null, and the first NextAsync then throws.
            if (payload is Args setupArgs)
            {
                // Order of pages will determine order of steps.
                var pages = new List<SetupStepBaseViewModel>();

                if (SetupMode.Room == setupArgs.Mode)
                {
                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorActivationViewModel>());
                    pages.Add(ServiceLocator.Current.GetInstance<SetupBleActivationViewModel>());
                    pages.Add(ServiceLocator.Current.GetInstance<SetupRoomConfigViewModel>());

                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorScanV2ViewModel>());

                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorPlacementV2ViewModel>());
                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorConfigViewModel>());
                }
                else if (SetupMode.Sensor == setupArgs.Mode)
                {
                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorScanV2ViewModel>());
                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorPlacementV2ViewModel>());
                    pages.Add(ServiceLocator.Current.GetInstance<SetupSensorConfigViewModel>());
                }

                foreach (var page in pages)
                {
                    // Every step must get this controller before use, because the base step
                    // commands call it directly.
                    page.SetupStepController = this;
                }

                Pages = new List<ViewModel>(pages);
            }
        }

        public override async Task OnViewAppearingAsync()
        {
            await base.OnViewAppearingAsync();

            // If CurrentPage exists, happens if the user goes forwards, then backwards before setup is complete.
            if (CurrentPage != null)
            {
                await CurrentPage.OnViewAppearingAsync();
            }
            else
            {
                /* If coming back to the setup, meaning the first step, let's properly kickoff
                 * anything that needs to happen (such as bluetooth turning itself back on).
                 */
                await NextAsync();
            }
        }

        public override async Task OnViewDisappearingAsync()
        {
            await base.OnViewDisappearingAsync();

            if (CurrentPage != null)
            {
                await CurrentPage.OnViewDisappearingAsync();
            }

            // The scanner is stopped on iOS only. On Android it keeps running after setup is
            // hidden.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                /* Trying to play nice with Android because it throws off system dialog claiming the app shutdown.
                 */
                _bleScanner?.Stop();
            }
        }

        public enum SetupMode
        {
            /// <summary>
            /// Room creation mode of the Setup.
            /// </summary>
            Room,
            /// <summary>
            /// Sensor creation mode of the Setup.
            /// </summary>
            Sensor,
        }

        public class Args
        {
            protected Args(SetupMode mode)
            {
                Mode = mode;
            }

            public static Args CreateInstance(SetupMode mode)
            {
                return new Args(mode);
            }

            public SetupMode Mode { get; }
        }
    }
}
