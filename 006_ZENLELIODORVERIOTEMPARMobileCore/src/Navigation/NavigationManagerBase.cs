/*
 * Shared navigation logic: the start screen is chosen from user and room state, and pages are
 * shown by view model type. Every public navigate call goes through InternalNavigateToAsync, which
 * looks the page type up in ViewModel2ViewMapping and resolves the page and the view model from
 * the service locator. It initializes the view model with the parameter and then decides whether
 * to push modally, reset the root, or push onto the current stack. Dialog display is left to
 * subclasses.
 */
using System.Threading.Tasks;
using CommonServiceLocator;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.UserService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation
{
    public abstract class NavigationManagerBase : INavigationManager
    {
        /// <summary>
        /// Subclasses decide how a dialog is presented.
        /// </summary>
        public abstract Task ShowDialog<T>(string payload = null) where T: IViewModel;

        /// <inheritdoc />
        public async Task InitializeAsync()
        {
            var userService = ServiceLocator.Current.GetInstance<IUserService>();
            var user = await userService.GetUserAsync();
            // A missing user or an empty Id both count as not signed in and lead to the login
            // screen.
            var isAuthenticated = !string.IsNullOrEmpty(user?.Id);
            if (isAuthenticated)
            {
                var roomService = ServiceLocator.Current.GetInstance<IRoomService>();
                var room = await roomService.GetRoomAsync();
                // A missing room or one whose configuration is incomplete sends the user to setup
                // in Room mode.
                var isSetupCompleted = room != null && room.IsConfigurationComplete();
                if (isSetupCompleted)
                {
                    // Dashboard, setup and login are all root pages in InternalNavigateToAsync, so
                    // each start path replaces MainPage with a fresh NavigationPage.
                    await NavigateToAsync<DashboardViewModel>();
                }
                else
                {
                    var args = SetupViewModel.Args.CreateInstance(SetupViewModel.SetupMode.Room);
                    await NavigateToAsync<SetupViewModel>(args);
                }
            }
            else
            {
                await NavigateToAsync<LoginViewModel>();
            }
        }

        /// <inheritdoc />
        public Task NavigateToAsync<T>() where T : ViewModel
        {
            return InternalNavigateToAsync<T>(modal: false, parameter: null);
        }

        /// <inheritdoc />
        public Task NavigateToAsync<T>(object parameter) where T : ViewModel
        {
            return InternalNavigateToAsync<T>(modal: false, parameter: parameter);
        }

        /// <inheritdoc />
        public Task NavigateToAsyncModal<T>() where T : ViewModel
        {
            return InternalNavigateToAsync<T>(modal: true, parameter: null);
        }

        /// <inheritdoc />
        public Task NavigateToAsyncModal<T>(object parameter) where T : ViewModel
        {
            return InternalNavigateToAsync<T>(modal: true, parameter: parameter);
        }

        /// <inheritdoc />
        public async Task PopAsync()
        {
            // When the main page is not a NavigationPage, nothing is popped and the call finishes
            // quietly.
            if (Application.Current.MainPage is NavigationPage)
            {
                var nav = (NavigationPage)Application.Current.MainPage;
                await nav.PopAsync(true);
            }
        }

        /// <inheritdoc />
        public async Task PopModalAsync()
        {
            // Pops from the modal stack reached through MainPage, with animation.
            await Application.Current.MainPage.Navigation.PopModalAsync(true);
        }



        /// <summary>
        /// Page and view model are resolved on thread-pool tasks, and the view model is initialized
        /// before the page is shown. A resolution or initialization exception faults the returned
        /// task.
        /// </summary>
        protected virtual async Task InternalNavigateToAsync<T>(bool modal, object parameter) where T: ViewModel
        {
            // A view model type with no entry in the mapping leaves page null, which later makes
            // the whole call do nothing.
            Task<Page> pageTask = Task.Run(() =>
            {
                Page page = null;

                var viewModelType = typeof(T);
                var pageType = ViewModel2ViewMapping.ViewForViewModel(viewModelType);
                if(null != pageType)
                {
                    try
                    {
                        // Get Page instance from the service locator
                        page = ServiceLocator.Current.GetInstance(pageType) as Page;
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }

                return page;
            });

            // The view model is resolved and initialized with the parameter on its own thread-pool
            // task, alongside page creation, so it is ready before the page is shown.
            Task<T> viewModelTask = Task.Run(async () =>
            {
                T viewModel = default;
                try
                {
                    // Get ViewModel instance from the service locator
                    viewModel = ServiceLocator.Current.GetInstance<T>();
                    await viewModel.InitializeAsync(parameter);
                } 
                catch (System.Exception)
                {
                    throw;
                }
                return viewModel;
            });

            await Task.WhenAll(pageTask, pageTask);
            Page page = await pageTask;
            // If resolution or initialization failed, the exception surfaces on one of these
            // awaits and faults the returned task before anything is shown.
            T viewModel = await viewModelTask;

            // No page is shown when the view model is null or the page does not host this exact T.
            if (viewModel != null && 
                page is IViewModelHost<T> viewModelHost)
            {
                // Passes withOwnership: true when handing the view model to the page.
                viewModelHost.SetViewModel(viewModel, withOwnership: true);
                if (modal)
                {
                    Page mainPage = Application.Current.MainPage;
                    // With a NavigationPage root, the modal push goes through its current page's
                    // navigation and is animated.
                    if (mainPage is NavigationPage navigationPage)
                    {
                        await navigationPage.CurrentPage.Navigation.PushModalAsync(page, true);
                    }
                    else
                    {
                        await mainPage.Navigation.PushModalAsync(page);
                    }
                }
                else if (page is LoginView ||
                    page is DashboardView ||
                    page is SetupPage)  // Setup is animated through a CarouselPage !!!
                {
                    // These three pages replace the whole root, discarding any existing back
                    // stack, and get fixed bar and background colors.
                    Application.Current.MainPage = new NavigationPage(page)
                    {
                        // The color of the NavigationBar of the Android Software-Keyboard!!!
                        BarBackgroundColor =Color.FromHex("#212121"),
                        BarTextColor = Color.White,
                        BackgroundColor = Color.FromHex("#FFF0F3F4")
                    };
                }
                else
                {
                    Page mainPage = Application.Current.MainPage;
                    // Other pages are pushed onto an existing navigation stack, or simply become
                    // the main page when there is none, leaving no way back.
                    if (mainPage is NavigationPage nav)
                    {
                        await nav.PushAsync(page);
                    }
                    else
                    {
                        Application.Current.MainPage = page;
                    }
                }
            }
        }
    }
}
