using System.Threading.Tasks;
using CommonServiceLocator;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation
{
    /// <summary>
    /// The app's navigation; dialogs are shown modally over the current page.
    /// </summary>
    public class NavigationManager : NavigationManagerBase
    {
        /// <summary>
        /// Resolves the dialog's view and view model, initialises the view model with the payload
        /// and shows the view modally; a view that is not a page gets a page of its own.
        /// </summary>
        public override async Task ShowDialog<T>(string payload = null)
        {
            var view = ServiceLocator.Current.GetInstance(ViewModel2ViewMapping.ViewForViewModel(typeof(T)));
            var viewModel = ServiceLocator.Current.GetInstance<T>();
            await viewModel.InitializeAsync(payload);

            var page = view as Page ?? new ContentPage { Content = (View)view, BackgroundColor = Color.FromHex("#7F000000") };
            page.BindingContext = viewModel;
            await Application.Current.MainPage.Navigation.PushModalAsync(page, true);
        }
    }
}
