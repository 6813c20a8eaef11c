/*
 * Contract for navigating by view model type, where the page is looked up from T, with plain and
 * modal pushes, optional parameters, dialogs and pops.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation
{
    public interface INavigationManager 
    {
        /// <summary>
        /// Dialogs accept any IViewModel and an optional string payload.
        /// </summary>
        Task ShowDialog<T>(string payload = null) where T : IViewModel;
        /// <summary>
        /// Chooses and shows the app's first screen.
        /// </summary>
        Task InitializeAsync();
        Task NavigateToAsync<T>() where T : ViewModel;
        
        Task NavigateToAsync<T>(object parameter) where T : ViewModel;

        Task NavigateToAsyncModal<T>() where T : ViewModel;

        Task NavigateToAsyncModal<T>(object parameter) where T : ViewModel;

        Task PopAsync();

        Task PopModalAsync();
    }
}
